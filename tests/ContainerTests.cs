using System.ComponentModel.Composition.Hosting;
using System.IO;
using Velrovik.Utility.ComponentModel;
using Xunit;

namespace Velrovik.Tests
{
    public class ContainerTests
    {
        [Fact]
        public void SaveContainerDocumentationAsHtml_WritesPageNamingItsCatalog()
        {
            using (var temp = new TempFolder())
            using (var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(Container).Assembly)))
            {
                Container.SaveContainerDocumentationAsHtml(catalog, temp.Combine("mef"));
                var html = File.ReadAllText(temp.Combine("mef.html"));
                Assert.Contains("<html", html);
                Assert.Contains("AssemblyCatalog " + typeof(Container).Assembly.FullName, html);
            }
        }
    }
}
