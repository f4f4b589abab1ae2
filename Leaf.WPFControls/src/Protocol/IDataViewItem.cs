namespace Leaf.WPFControls.Protocol
{
    /// <summary>
    /// An item a view finds by its Id.
    /// </summary>
    public interface IDataViewItem
    {
        string Id { get; }
    }
}
