/*
 * Exposes an IContainer through a read-only Components property for types that hold one.
 */
using System.ComponentModel;


namespace Leaf.Controls
{
    public interface IComponents{
      IContainer Components{get;}
      }
}
