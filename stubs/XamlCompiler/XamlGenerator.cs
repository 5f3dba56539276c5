// Stand-in for Silverlight's markup compiler: for each .xaml with x:Class, a field for each x:Name
// and InitializeComponent; for an Application, a Main that hands a new instance to the stand-in host.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace XamlCompiler
{
    [Generator]
    public sealed class XamlGenerator : IIncrementalGenerator
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Namespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation" };

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase));
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (output, pair) => Emit(output, pair.Left, pair.Right));
        }

        private static void Emit(SourceProductionContext output, AdditionalText file, Compilation compilation)
        {
            XElement root = XElement.Parse(file.GetText(output.CancellationToken).ToString());
            string fullName = (string)root.Attribute(Xaml + "Class");
            if (fullName == null)
            {
                return;
            }
            string ns = fullName.Substring(0, fullName.LastIndexOf('.'));
            string name = fullName.Substring(ns.Length + 1);
            StringBuilder fields = new StringBuilder();
            StringBuilder finds = new StringBuilder();
            foreach (XElement e in root.Descendants().Where(e => e.Attribute(Xaml + "Name") != null))
            {
                string field = (string)e.Attribute(Xaml + "Name");
                string type = TypeOf(e.Name, compilation);
                fields.AppendLine("        internal " + type + " " + field + ";");
                finds.AppendLine("            this." + field + " = (" + type + ")this.FindName(\"" + field + "\");");
            }
            string uri = "/" + compilation.AssemblyName + ";component/" + Path.GetFileName(file.Path);
            string main = root.Name.LocalName == "Application"
                ? "        public static void Main()\n        {\n            global::Silverlight.Host.Run(new " + name + "());\n        }\n"
                : string.Empty;
            // Unlike Silverlight's generated InitializeComponent, this one has no flag that
            // returns on a second call, so every call loads the markup again.
            string source = "namespace " + ns + "\n{\n    partial class " + name + "\n    {\n" + fields
                + "\n        public void InitializeComponent()\n        {\n"
                + "            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"" + uri + "\", global::System.UriKind.Relative));\n"
                + finds + "        }\n" + main + "    }\n}\n";
            output.AddSource(name + ".g.cs", source);
        }

        private static string TypeOf(XName element, Compilation compilation)
        {
            string ns = element.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                return "global::" + ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + element.LocalName;
            }
            string found = Namespaces.FirstOrDefault(n => compilation.GetTypeByMetadataName(n + "." + element.LocalName) != null);
            // A tag found in none of these namespaces gets type object here; Silverlight's markup
            // compiler reports an error instead.
            return found == null ? "object" : "global::" + found + "." + element.LocalName;
        }
    }
}
