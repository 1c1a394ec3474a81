using System.Reflection;
using System.Runtime.CompilerServices;

// Allgemeine Informationen über eine Assembly werden über die folgenden
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die mit einer Assembly verknüpft sind.
[assembly: AssemblyProduct("FVBS 1.x")]
[assembly: AssemblyCopyright("Copyright © Example Author 2014")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("1.0.0.*")]

// Das folgende GUID-Attribut gibt die ID der Typbibliothek an, wenn dieses Projekt für COM verfügbar gemacht wird
[assembly: System.Runtime.InteropServices.Guid("e73eae05-53f8-41c7-9e97-b19b08f2f8b3")]
