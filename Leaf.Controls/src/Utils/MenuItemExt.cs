/*
 * A MenuItem that carries an arbitrary object in a Tag property stored in its own field.
 */
using System.Windows.Forms;

namespace Leaf.Controls.Utils
{
    public class MenuItemExt : MenuItem
    {       
        private object tag;

        public object Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                tag = value;
            }
        }

        public MenuItemExt() : base()
        {

        }
    }
};
