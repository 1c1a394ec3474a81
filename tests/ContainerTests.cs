/*
 * Tests the Container class with MEF parts defined here. Greeting exports IGreeting, GreetingHost
 * imports it, and MissingImportHost imports a contract that no part exports. One test composes
 * these parts through Container.Instance in a separate application domain rooted at the test
 * output folder. The other two build catalogs directly and check the documentation the container
 * writes as XML and as HTML.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Velrovik.Utility.ComponentModel;
using Xunit;

namespace Velrovik.Tests
{
    public interface IGreeting
    {
        string Text { get; }
    }

    /// <summary>
    /// With no contract name given, MEF uses the full type name of IGreeting as the contract. The
    /// documentation test compares against that name.
    /// </summary>
    [Export(typeof(IGreeting))]
    public class Greeting : IGreeting
    {
        public string Text { get { return "Hallo"; } }
    }

    [Export]
    public class GreetingHost
    {
        [Import]
        public IGreeting Greeting { get; set; }
    }

    public class MissingImportHost
    {
        /// <summary>
        /// No part here exports the contract name "nicht.vorhanden".
        /// </summary>
        [Import("nicht.vorhanden")]
        public object Missing { get; set; }
    }

    public class ContainerTests
    {
        /// <summary>
        /// Runs in an application domain whose base is the test's output folder, as a program's
        /// is its own folder: the container's DirectoryCatalog(".") reads that folder.
        /// </summary>
        public class InProgramFolder : MarshalByRefObject
        {
            /// <summary>
            /// The results are returned as strings because they cross the domain boundary. The test
            /// compares them at 654.
            /// </summary>
            public string[] Initialize()
            {
                // a part whose import nothing exports does not stop later parts being composed
                Container.Instance.Initialize(new MissingImportHost());
                var host = new GreetingHost();
                Container.Instance.Initialize(host);
                // The values are the text through the import, the text through a direct lookup,
                // whether the missing contract gives null, and how many Velrovik.Tests.dll entries
                // appear under DirectoryCatalog.
                return new[]
                {
                    host.Greeting.Text,
                    Container.Instance.GetExportedValueOrDefault<IGreeting>().Text,
                    (Container.Instance.GetExportedValueOrDefault<IDisposable>("nicht.vorhanden") == null).ToString(),
                    Container.Instance.GetXMLContainerInformation.Descendants("DirectoryCatalog").Elements("Velrovik.Tests.dll").Count().ToString()
                };
            }
        }

        [Fact]
        public void Initialize_ComposesImportsFromTheAssembliesInTheProgramFolder()
        {
            // Static state lives per application domain, so Container.Instance in the new domain
            // is separate from the test runner's. Because InProgramFolder is a MarshalByRefObject,
            // CreateInstanceAndUnwrap returns a proxy, and Initialize runs inside that domain.
            var domain = AppDomain.CreateDomain("Programm", null,
                new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(typeof(ContainerTests).Assembly.Location) });
            var inProgramFolder = (InProgramFolder)domain.CreateInstanceAndUnwrap(typeof(InProgramFolder).Assembly.FullName, typeof(InProgramFolder).FullName);

            Assert.Equal(new[] { "Hallo", "Hallo", "True", "1" }, inProgramFolder.Initialize());
        }

        [Fact]
        public void GetContainerDocumentation_ListsPartsWithExportsAndImports()
        {
            using (var catalog = new AggregateCatalog(new TypeCatalog(typeof(Greeting), typeof(GreetingHost))))
            {
                XElement info = Container.GetContainerDocumentation(catalog);
                // A missing attribute would cast to null. An empty string therefore shows the
                // attribute is written but empty.
                Assert.Equal("", (string)info.Attribute("internalguid"));
                // The TypeCatalog holds just Greeting and GreetingHost, hence 2 parts.
                Assert.Equal("2", (string)info.Element("Parts").Attribute("count"));
                var contract = typeof(IGreeting).FullName;
                Assert.Contains(info.Descendants("Export"), e => (string)e.Attribute("name") == contract);
                Assert.Contains(info.Descendants("Import"), e => (string)e.Attribute("name") == contract);
            }
        }

        [Fact]
        public void SaveContainerDocumentationAsHtml_WritesPageNamingItsCatalog()
        {
            using (var temp = new TempFolder())
            using (var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(Container).Assembly)))
            {
                // The path is given without an extension, and the page is read back as "mef.html".
                Container.SaveContainerDocumentationAsHtml(catalog, temp.Combine("mef"));
                var html = File.ReadAllText(temp.Combine("mef.html"));
                Assert.Contains("<html", html);
                Assert.Contains("AssemblyCatalog " + typeof(Container).Assembly.FullName, html);
            }
        }
    }
}
