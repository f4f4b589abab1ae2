// Stand-in for WPF's PresentationFramework: Application.LoadComponent, ResourceDictionary and
// IStyleConnector. No XAML is read: LoadComponent checks that the compiled page exists and hands
// the XAML-compiled code-behind an element for every connection id, so its named fields are set
// and its handlers attached.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Markup;

namespace System.Windows
{
    public class Application
    {
        /// <summary>
        /// Ids run from 1 over the component's elements and its templates' (IStyleConnector, whose
        /// elements are never made). An element's id is the one at which Connect casts an element
        /// of its type; the types tried are those of the component's fields, base types first, so
        /// each named field gets its own type, and the root's field gets the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            FindBaml(resourceLocator);
            IComponentConnector connector = component as IComponentConnector;
            IStyleConnector styleConnector = component as IStyleConnector;
            if (connector == null)
            {
                return;
            }

            List<Type> types = component.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Select(field => field.FieldType)
                .Where(type => typeof(DependencyObject).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                .Distinct()
                .OrderBy(type => Depth(type))
                .ToList();
            Dictionary<Type, object> unused = new Dictionary<Type, object>();

            for (int id = 1; ; id++)
            {
                if (Takes(connector.Connect, id, new object()))
                {
                    if (styleConnector == null || Takes(styleConnector.Connect, id, new object()))
                    {
                        break;
                    }
                    continue;
                }
                foreach (Type type in types)
                {
                    object target;
                    if (!unused.TryGetValue(type, out target))
                    {
                        target = type == component.GetType() ? component : Activator.CreateInstance(type);
                    }
                    if (Takes(connector.Connect, id, target))
                    {
                        unused.Remove(type);
                        break;
                    }
                    unused[type] = target;
                }
            }
        }

        /// <summary>False when Connect cannot cast the target to the element type of this id.</summary>
        private static bool Takes(Action<int, object> connect, int id, object target)
        {
            try
            {
                connect(id, target);
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (; type != null; type = type.BaseType)
            {
                depth++;
            }
            return depth;
        }

        /// <summary>
        /// Finds the page a pack URI "/assembly;component/path.xaml" names among the assembly's
        /// compiled pages (assembly.g.resources, path.baml in lower case). Like WPF, throws when the
        /// assembly or the page is missing.
        /// </summary>
        internal static void FindBaml(Uri uri)
        {
            string path = uri.OriginalString.TrimStart('/');
            int split = path.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            Assembly assembly = Assembly.Load(path.Substring(0, split));
            string name = Path.ChangeExtension(path.Substring(split + ";component/".Length), ".baml").ToLowerInvariant();

            using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            {
                if (stream != null)
                {
                    using (ResourceReader reader = new ResourceReader(stream))
                    {
                        foreach (DictionaryEntry entry in reader)
                        {
                            if (name.Equals(entry.Key))
                            {
                                return;
                            }
                        }
                    }
                }
            }
            throw new IOException("Cannot locate resource '" + name + "'.");
        }
    }

    public class ResourceDictionary
    {
        private Uri source;

        public Collection<ResourceDictionary> MergedDictionaries { get; } = new Collection<ResourceDictionary>();

        /// <summary>Setting it loads the dictionary at once, so a missing one throws here.</summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                Application.FindBaml(value);
                source = value;
            }
        }
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
