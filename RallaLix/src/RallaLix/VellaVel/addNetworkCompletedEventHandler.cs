namespace RallaLix.VellaVel
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.6387")]
    public delegate void addNetworkCompletedEventHandler(object sender, addNetworkCompletedEventArgs e);
}
