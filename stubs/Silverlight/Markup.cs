// Stand-in for the Silverlight runtime's XAML loading (System.Windows.Markup.XamlReader and what a
// page's InitializeComponent does): the parsing and building are System.Xaml's.
using System.IO;
using System.Reflection;
using System.Xaml;

namespace System.Windows.Markup
{
    public static class XamlReader
    {
        /// <summary>Builds the object tree of a XAML text and returns its root.</summary>
        public static object Load(string xaml)
        {
            return Build(xaml, null, null);
        }

        /// <summary>
        /// Builds a page's XAML from the manifest resource of the component's assembly onto the
        /// component; event attributes are joined to the component's handlers.
        /// </summary>
        internal static void LoadComponent(object component, string resourceName)
        {
            Assembly assembly = component.GetType().Assembly;
            using (Stream s = assembly.GetManifestResourceStream(resourceName))
            {
                if (s == null) throw new IOException("No XAML resource " + resourceName + " in " + assembly.FullName);
                Build(new StreamReader(s).ReadToEnd(), component, assembly);
            }
        }

        static object Build(string xaml, object root, Assembly localAssembly)
        {
            XamlSchemaContext context = new PageSchemaContext(localAssembly);
            XamlObjectWriterSettings settings = new XamlObjectWriterSettings { RootObjectInstance = root };
            using (XamlXmlReader reader = new XamlXmlReader(new StringReader(xaml), context))
            using (XamlObjectWriter writer = new XamlObjectWriter(context, settings))
            {
                // Mono's writer does not set the Name of an x:Name element: x:Name is written as Name.
                XamlMember name = context.GetXamlType(typeof(FrameworkElement)).GetMember("Name");
                while (reader.Read())
                {
                    if (reader.NodeType == XamlNodeType.StartMember && reader.Member == XamlLanguage.Name)
                        writer.WriteStartMember(name);
                    else
                        writer.WriteNode(reader);
                }
                writer.Close();
                return writer.Result;
            }
        }

        /// <summary>
        /// Finds the types of clr-namespaces, those of one that names no assembly in the page's own
        /// assembly. Mono looks for the owner of an unprefixed attached attribute (Grid.Column on a
        /// chess:ChessBoard) in the element's namespace, so a type that a clr-namespace lacks is
        /// looked for in the presentation namespace.
        /// </summary>
        class PageSchemaContext : XamlSchemaContext
        {
            const string ClrNamespace = "clr-namespace:";
            readonly Assembly localAssembly;

            // Only this assembly's XmlnsDefinitions are read: a scan of every loaded assembly fails in
            // Mono when one is loaded twice, as in a test host.
            public PageSchemaContext(Assembly localAssembly)
                : base(new[] { typeof(XamlReader).Assembly })
            {
                this.localAssembly = localAssembly;
            }

            protected override XamlType GetXamlType(string xamlNamespace, string name, params XamlType[] typeArguments)
            {
                if (!xamlNamespace.StartsWith(ClrNamespace))
                    return base.GetXamlType(xamlNamespace, name, typeArguments);
                string[] parts = xamlNamespace.Substring(ClrNamespace.Length).Split(new[] { ";assembly=" }, StringSplitOptions.None);
                Assembly assembly = parts.Length > 1 ? Assembly.Load(parts[1]) : localAssembly;
                Type type = assembly == null ? null : assembly.GetType(parts[0] + "." + name);
                if (type != null) return GetXamlType(type);
                return base.GetXamlType("http://schemas.microsoft.com/winfx/2006/xaml/presentation", name, typeArguments);
            }
        }
    }
}
