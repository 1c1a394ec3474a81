using System;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Linq;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using Velrovik.Utility.Properties;
using System.Diagnostics;


namespace Velrovik.Utility.ComponentModel
{
    /// <summary>
    /// Container-Klasse
    /// </summary>
    public sealed class Container : IDisposable, IPartImportsSatisfiedNotification
    {
        #region Private Member
        /// <summary>
        /// The composition container
        /// </summary>
        private CompositionContainer compositionContainer = null;

        /// <summary>
        /// Local AggregateCatalog
        /// </summary>
        private AggregateCatalog mainCatalog = null;

        /// <summary>
        /// Dispose flag
        /// </summary>
        private bool disposed = false;

        private string _ident;

        #endregion


        /// <summary>
        /// Default contructor
        /// </summary>
        Container()
        {
            // Every instance gets a fresh GUID. It prefixes each log line and fills the
            // internalguid attribute, which tells containers apart across processes in logs and
            // XML.
            this.Ident = Guid.NewGuid().ToString();
            this.IsComposing = false;
        }

        #region Properties
        /// <summary>
        /// to check if the container is already composing
        /// </summary>
        bool IsComposing { get; set; }

        /// <summary>
        /// The 1 and only instance
        /// </summary>
        public static Container Instance { get { return instance.Value; } }

        /// <summary>
        /// Returns container information as string
        /// </summary>
        /// <returns>string with info</returns>
        public string GetContainerInformation
        {
            get
            {
                XElement info = getInfo(this.mainCatalog, this.Ident);
                // getInfo yields null before Initialize or when building the XML failed, and the
                // fixed text is returned in that case.
                return info != null ? info.ToString() : "Keine Info!";
            }
        }

        /// <summary>
        /// Returns container information as XElement
        /// </summary>
        /// <returns>XElement with info</returns>
        public XElement GetXMLContainerInformation
        {
             get
            {
                return getInfo(this.mainCatalog, this.Ident);
            }
        }

        /// <summary>
        /// Returns container documentation information as XElement without Ident
        /// </summary>
        /// <returns>XElement with info</returns>
        static public XElement GetContainerDocumentation(AggregateCatalog catalog)
        {
            // The ident is left empty so the documentation is not tied to a running container. The
            // internalguid attribute is written with an empty value.
            return getInfo(catalog, string.Empty);
        }

        /// <summary>
        /// Saves the container documentation as HTML
        /// </summary>
        /// <param name="htmlfile">name and path for html file</param>
        static public void SaveContainerDocumentationAsHtml(AggregateCatalog catalog, string htmlfile)
        {
            if (!string.IsNullOrEmpty(htmlfile))
            {
                // The check is case-sensitive, so "page" becomes "page.html" and "page.HTML"
                // becomes "page.HTML.html".
                if (!htmlfile.EndsWith(".html"))
                    htmlfile += ".html";

                // Nothing is written when the path is null or empty, or when the catalog info
                // could not be built.
                XElement info = getInfo(catalog, string.Empty);
                if (info != null)
                {
                    try
                    {
                        // The stylesheet is read from the MefXSLT resource. The catalog XML is
                        // serialized and read back so the transform gets an XmlReader as its
                        // input.
                        using (StringReader readerXSLT = new StringReader(Resources.MefXSLT))
                        {
                            using (StringReader readerData = new StringReader(info.ToString()))
                            {
                                using (XmlReader xsldata = XmlReader.Create(readerXSLT))
                                {
                                    using (XmlReader data = XmlReader.Create(readerData))
                                    {
                                        XslCompiledTransform transform = new XslCompiledTransform();
                                        transform.Load(xsldata);
                                        // XmlWriter.Create creates the file or overwrites an
                                        // existing one.
                                        using (XmlWriter transformation = XmlWriter.Create(htmlfile))
                                        {
                                            transform.Transform(data, transformation);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (XmlException)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// An ident as guid string
        /// </summary>
        string Ident
        {
            get { return this._ident; }
            set
            {
                this._ident = value;
            }
        }
        #endregion



        /// <summary>
        /// Initializes the container and composes the <paramref name="composePart"/>
        /// </summary>
        public void Initialize(object composePart)
        {
             initialize(composePart);
        }

        /// <summary>
        /// Returnes an export with given type
        /// </summary>
        /// <typeparam name="T">type to instanciate</typeparam>
        /// <returns>Instance of given type or null</returns>
        public Lazy<T> GetExport<T>()
        {
            this.OnLogMessage(string.Format("Container.GetExport<{0}>", typeof(T).ToString()));
            // Initialize must have run first, because compositionContainer is created only there.
            // MEF throws here when no export, or more than one export, matches T.
            return this.compositionContainer.GetExport<T>();
        }

        /// <summary>
        /// Returnes an export with given type and contractname
        /// </summary>
        /// <typeparam name="T">type to instanciate</typeparam>
        /// <param name="contractName">contractname specified by the export</param>
        /// <returns>Instance of given type or null</returns>
        public Lazy<T> GetExport<T>(string contractName)
        {
            // A null or empty contract name returns null without querying the container.
            if (!string.IsNullOrEmpty(contractName))
            {
                this.OnLogMessage(string.Format("Container.GetExport<{0}> by 'contractname' {1}", typeof(T).ToString(), contractName));
                return this.compositionContainer.GetExport<T>(contractName);
            }
            else
                return null;
        }

        /// <summary>
        /// Returnes an export  exported value by given type
        /// or a default value
        /// </summary>
        /// <typeparam name="T">type to instanciate</typeparam>
        public T GetExportedValueOrDefault<T>()
        {
            this.OnLogMessage(string.Format("Container.GetExportedValueOrDefault<{0}>", typeof(T).ToString()));
            // MEF returns default(T) when no export matches, but still throws when more than one
            // export matches.
            return this.compositionContainer.GetExportedValueOrDefault<T>();
        }

        /// <summary>
        /// Returnes an export  exported value by given type
        /// or a default value
        /// </summary>
        /// <typeparam name="T">type to instanciate</typeparam>
        /// <param name="contractName">contractname specified by the export</param>
        public T GetExportedValueOrDefault<T>(string contractName)
        {
            // A null or empty contract name yields default(T), which is null for reference types
            // and zero or false for value types.
            if (!string.IsNullOrEmpty(contractName))
            {
                this.OnLogMessage(string.Format("Container.GetExportedValueOrDefault<{0}>", typeof(T).ToString()));
                return this.compositionContainer.GetExportedValueOrDefault<T>(contractName);
            }
            else
                return default(T);
        }

        /// <summary>
        /// Release all exports by the enumeration of all lazy loaded exports by <paramref name="exports"/>
        /// </summary>
        /// <typeparam name="T">Type to release</typeparam>
        /// <param name="exports">enumeration of lazy loaded exports</param>
        public void ReleaseExports<T>(IEnumerable<Lazy<T>> exports)
        {
            // A null sequence is ignored and nothing is logged.
            if (exports != null)
            {
                this.OnLogMessage(string.Format("Container.ReleaseExports<{0}>", typeof(T).ToString()));
                this.compositionContainer.ReleaseExports<T>(exports);
            }
        }

        /// <summary>
        /// Release a lazy export <paramref name="export"/> by given type
        /// </summary>
        /// <typeparam name="T">type</typeparam>
        /// <param name="export">lazy loaded export</param>
        public void ReleaseExport<T>(Lazy<T> export)
        {
            // A null export is ignored and nothing is logged.
            if (export != null)
            {
                this.OnLogMessage(string.Format("Container.ReleaseExport<{0}>", typeof(T).ToString()));
                this.compositionContainer.ReleaseExport<T>(export);
            }
        }

        /// <summary>
        /// Adds the given catalog to the mainCatalog
        /// </summary>
        /// <param name="catalog"></param>
        public void AddCatalog(ComposablePartCatalog catalog)
        {
            // Adding a catalog can trigger recomposition. If the container rejects the change, the
            // exception is logged with its message and then rethrown to the caller.
            try
            {
                // Before Initialize, mainCatalog is null, so the catalog is dropped without a log
                // entry or an error.
                if (catalog != null && mainCatalog != null)
                {
                    OnLogMessage("Add a new catalog...");
                    mainCatalog.Catalogs.Add(catalog);
                    OnLogMessage("New catalog added.");
                }
            }
            catch (Exception ex)
            {
                OnLogMessage(string.Format("Error with the new catalog: {0}", ex.Message));
                throw;
            }
        }

        /// <summary>
        /// Initializes the container and composes the <paramref name="composePart"/>
        /// </summary>
         void initialize(object composePart)
        {
            // The catalog and the container are built only on the first call. Later calls reuse
            // them and only compose the given part, so the plug-in folder is read once per
            // process.
            if (compositionContainer == null)
            {
                OnLogMessage("Create Catalog and Container...");

                // 1. create the mainCatalog
                mainCatalog = new AggregateCatalog();

                // 2. create a directory catalog for plug-ins, ... and add them to the mainCatalog
                DirectoryCatalog directoryCatalog = new DirectoryCatalog(".");
                // The directory catalog reads its assemblies when it is constructed. Files copied
                // into the folder later are not seen until this catalog is refreshed.
                mainCatalog.Catalogs.Add(directoryCatalog);

                // 3. create the container
                compositionContainer = new CompositionContainer(mainCatalog);

                // 4. subscribe to events...
                mainCatalog.Changed += new EventHandler<ComposablePartCatalogChangeEventArgs>(mainCatalog_Changed);
                // Both handlers only forward a log line. Dispose detaches them again.
                compositionContainer.ExportsChanged += new EventHandler<ExportsChangeEventArgs>(compositionContainer_ExportsChanged);
            }


            // 5. after all initalializations, compose it!
            if (composePart != null && !this.IsComposing)
            {
                try
                {
                    OnLogMessage(string.Format("ComposeParts with {0}", composePart.GetType().ToString()));

                    // IsComposing blocks re-entry. If a part being composed calls Initialize again
                    // while ComposeParts is running, that inner call skips composing instead of
                    // starting a nested composition on the same container.
                    this.IsComposing = true;
                    AttributedModelServices.ComposeParts(this.compositionContainer, composePart);

                    OnLogMessage("... initial Compose finished");
                }
                catch (CompositionException ce)
                {
                    // Composition errors are written to the console and swallowed, so Initialize
                    // returns normally even when imports stay unsatisfied.
                    Console.WriteLine(string.Format("Exception in Container: {0}", ce.Message));
                }
                finally
                {
                    this.IsComposing = false;
                }
            }
        }
        
        /// <summary>
        /// Gets triggered if the exports in the container have changed by removals or additions.
        /// </summary>
        private void compositionContainer_ExportsChanged(object sender, ExportsChangeEventArgs e)
        {
            OnLogMessage("Composition Container changed!");
        }

        /// <summary>
        /// Gets triggered when the queryable collection of available Exports has changed.
        /// </summary>
        private void mainCatalog_Changed(object sender, ComposablePartCatalogChangeEventArgs e)
        {
            OnLogMessage("Main-AggregateCatalog changed!");
        }

        #region IPartImportsSatisfiedNotification
        /// <summary>
        /// Gets triggered when all imports are satisfied
        /// </summary>
        public void OnImportsSatisfied()
        {
            OnLogMessage("Container OnImportsSatisfied !");
        }
        #endregion



        /// <summary>
        /// Get the catalog infos as XElement
        /// </summary>
        /// <param name="maincatalog">main catalog</param>
        /// <returns>information in XElement format</returns>
        static XElement getInfo(AggregateCatalog maincatalog, string ident)
        {
            string info = string.Empty;
            XElement xinfo = null;

            // Any exception while reading the catalogs or their parts, such as an assembly that
            // fails to load, goes to debug output only. The caller then receives null.
            try
            {
                if (maincatalog != null)
                {
                    // The Parts collection is enumerated twice, once for the count and once for
                    // the elements. A null metadata value is written as the text "null". The
                    // "created" attribute uses local time formatted as day.month.year, for example
                    // 05.03.2024 14:07:09.
                    xinfo =
                        new XElement("MefCatalog",
                            new XAttribute("internalguid", ident),
                            new XAttribute("created", System.DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss")),
                            getXmlInfoFromAggregateCatalog(maincatalog),
                            new XElement("Parts",
                                        new XAttribute("count", maincatalog.Parts.Count()),
                                        (from part in maincatalog.Parts
                                         select
                                             new XElement("Part",
                                                 new XAttribute("name", part.ToString()),
                                                 new XElement("Exports",
                                                     from export in part.ExportDefinitions
                                                     select new XElement("Export",
                                                         new XAttribute("name", export.ContractName),
                                                         from meta in export.Metadata
                                                         select new XElement("Metadata",
                                                                     new XAttribute("key", meta.Key),
                                                                     new XAttribute("value", (meta.Value != null ? meta.Value.ToString() : "null"))
                                                                )
                                                        )),
                                                new XElement("Imports",
                                                     from import in part.ImportDefinitions
                                                     select new XElement("Import",
                                                         new XAttribute("name", import.ContractName),
                                                         new XAttribute("IsPrerequisite", import.IsPrerequisite),
                                                         new XAttribute("IsRecomposable", import.IsRecomposable),
                                                         new XAttribute("Cardinality", import.Cardinality)
                                                        )),
                                                new XElement("Metadata",
                                                    from meta in part.Metadata
                                                    select new XElement("Metadata",
                                                        new XAttribute("key", meta.Key),
                                                        new XAttribute("value", (meta.Value != null ? meta.Value.ToString() : "null"))
                                                   ))
                                )
                            ))
                        );
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }

            return xinfo;
        }

        /// <summary>
        /// Get all information of aggregatecatalog as XElement
        /// </summary>
        /// <param name="aggregateCatalog">aggregatecatalog to retrieve the information</param>
        /// <returns>information as xmlstring</returns>
        static XElement getXmlInfoFromAggregateCatalog(AggregateCatalog aggregateCatalog)
        {
            // The count is the number of direct child catalogs only. Nested aggregates report
            // their own count at their own level.
            XElement result =
                new XElement("AggregateCatalog",
                    new XAttribute("count", aggregateCatalog.Catalogs.Count()),
                           from entry in
                               (from cat in aggregateCatalog.Catalogs
                                select cat).ToList()
                           select
                           (((Func<ComposablePartCatalog, XElement>)(delegate(ComposablePartCatalog item)
                           {
                               XElement subitem = null;
                               if (item is DirectoryCatalog)
                               {
                                   DirectoryCatalog directoryItem = (DirectoryCatalog)item;
                                   // Each loaded file becomes an element named after its file name
                                   // without the folder, for example Plugins.dll gives
                                   // <Plugins.dll/>; characters not allowed in an XML name are
                                   // encoded, for example "1 a.dll" gives <_x0031__x0020_a.dll/>.
                                   subitem =
                                       new XElement("DirectoryCatalog",
                                            new XAttribute("path", directoryItem.Path),
                                            new XAttribute("fullpath", directoryItem.FullPath),
                                            new XAttribute("searchpattern", directoryItem.SearchPattern),
                                            from fname in
                                                (from f in directoryItem.LoadedFiles select Path.GetFileName(f))
                                            select new XElement(XmlConvert.EncodeLocalName(fname)));
                               }
                               else if (item is AggregateCatalog)
                               {
                                   AggregateCatalog aggregateItem = (AggregateCatalog)item;
                                   // Recursion makes the XML nest exactly as deep as the aggregate
                                   // catalogs do.
                                   subitem = getXmlInfoFromAggregateCatalog(aggregateItem);
                               }
                               else if (item is AssemblyCatalog)
                               {
                                   AssemblyCatalog assemblyItem = (AssemblyCatalog)item;
                                   subitem = new XElement("AssemblyCatalog", new XAttribute("name", assemblyItem.Assembly.FullName));
                               }
                               else if (item is TypeCatalog)
                               {
                                   // Type catalogs are listed without their types.
                                   subitem = new XElement("TypeCatalog");
                               }
                               else
                               {
                                   // Any other catalog kind is written as an element named by its
                                   // type name.
                                   subitem = new XElement(item.GetType().ToString());
                               }

                               return subitem;
                           }))(entry))
                );

            return result;
        }

        /// <summary>
        /// Get all information of aggregatecatalog as string (recursive)
        /// </summary>
        /// <param name="aggregateCatalog">aggregatecatalog to retrieve the information</param>
        /// <param name="info">string that gets the information</param>
        /// <returns>information as string</returns>
        string getInfoFromAggregateCatalog(string info, AggregateCatalog catalog)
        {
            // Text is appended to info and the extended string is returned. A nested aggregate
            // adds a header with its catalog count, then its entries after a ">" line, and closes
            // with a "<" line.
            foreach (ComposablePartCatalog item in catalog.Catalogs)
            {
                if (item is DirectoryCatalog)
                {
                    DirectoryCatalog directoryItem = (DirectoryCatalog)item;
                    info += "\n DirectoryCatalog with loaded files:";
                    // For example, one directory catalog that loaded a.dll adds "\n
                    // DirectoryCatalog with loaded files:\n\ta.dll".
                    foreach (string fname in from f in directoryItem.LoadedFiles select Path.GetFileName(f))
                    {

                        info += string.Format("\n\t{0}", fname);
                    }
                }
                else if (item is AggregateCatalog)
                {
                    AggregateCatalog aggregateItem = (AggregateCatalog)item;

                    info += string.Format("\n\n AggregateCatalog with {0} catalog(s):\n >", aggregateItem.Catalogs.Count());

                    info = getInfoFromAggregateCatalog(info, aggregateItem);

                    info += "\n <";
                }
                else if (item is AssemblyCatalog)
                {
                    AssemblyCatalog assemblyItem = (AssemblyCatalog)item;
                    info += string.Format("\n AssemblyCatalog: {0}", assemblyItem.Assembly.FullName);
                }
                else if (item is TypeCatalog)
                {
                    info += "\n TypeCatalog";
                }
                else
                {
                    info += string.Format("\n {0}", item.GetType().ToString());
                }
            }

            return info;
        }


        /// <summary>
        /// fires event to log handler (when added)
        /// </summary>
        /// <param name="message">message as string</param>
        private void OnLogMessage(string message)
        {
            // Messages go out only while a listener is attached. The format is "Container
            // (<guid>): <message>".
            if (this.LogMessage != null)
                this.LogMessage(string.Format("Container ({0}): {1}", this.Ident, message));
        }

        #region Log event
        /// <summary>
        /// Gets called if this module sends a log message
        /// </summary>
        public event Action<string> LogMessage;
        #endregion


        #region IDispose Stuff
        /// <summary>
        /// Dispose-Method
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // A second call to Dispose does nothing.
            if (disposed) return;

            if (disposing)
            {
                // The container is disposed before the catalog it was built on.
                if (compositionContainer != null)
                {
                    // Handlers are detached before disposal, so the log listener gets no events
                    // from teardown.
                    compositionContainer.ExportsChanged -= new EventHandler<ExportsChangeEventArgs>(compositionContainer_ExportsChanged);
                    compositionContainer.Dispose();
                }
                if (mainCatalog != null)
                {
                    mainCatalog.Changed -= new EventHandler<ComposablePartCatalogChangeEventArgs>(mainCatalog_Changed);
                    mainCatalog.Dispose();
                }
            }

            disposed = true;
        }

        /// <summary>
        /// Dispose-Method
        /// </summary>
        public void Dispose()
        {
            // The singleton Lazy never creates a second object, so after this call Instance keeps
            // returning this disposed container.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


        #region Singleton-Pattern
        /// <summary>
        /// threadsafe instance
        /// </summary>
        private static readonly Lazy<Container> instance = new Lazy<Container>(() => new Container());
        #endregion
    }
}
