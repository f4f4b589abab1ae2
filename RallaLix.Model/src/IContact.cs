/*
 * Extends IContactBase with ISerializable and a replaceable IRDCSettings property.
 */
using RallaLix.Model;
using System.Runtime.Serialization;

namespace RallaLix.Model
{
    public interface IContact : IContactBase, ISerializable
    {
        IRDCSettings RDCSettings { get; set; }
    }
}
