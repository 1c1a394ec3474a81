/*
 * Attribute marking a static method as a native export. ExportName sets the exported symbol and
 * CallingConvention sets its calling convention. The one-argument constructor sets StdCall, and
 * the parameterless one leaves both properties at their defaults.
 */
namespace RGiesecke.DllExport {
    using System;
    using System.Runtime.InteropServices;

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    class DllExportAttribute : Attribute {
        public DllExportAttribute() {
        }

        public DllExportAttribute(string exportName) : this(exportName, CallingConvention.StdCall) {
        }

        public DllExportAttribute(string exportName, CallingConvention callingConvention) {
            ExportName = exportName;
            CallingConvention = callingConvention;
        }

        public CallingConvention CallingConvention { get; set; }
        public string ExportName { get; set; }
    }
}
