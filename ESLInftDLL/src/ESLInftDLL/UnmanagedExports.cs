/*
 * Exposes XmlRequest to native callers as the stdcall export RequestManagedDll, with BSTR strings.
 * An exception escaping XmlRequest returns 10 and puts the bare exception message, not XML, into
 * outXML.
 */
namespace ESLInftDLL
{
    using System;
    using System.Runtime.InteropServices;
    using RGiesecke.DllExport;

    static class UnmanagedExports
    {

        [DllExport("RequestManagedDll", CallingConvention = CallingConvention.StdCall)]
        public static int RequestManagedDll([MarshalAs(UnmanagedType.BStr)] string inXML, [MarshalAs(UnmanagedType.BStr)] out  string outXML)
        {
            try
            {
                outXML = "";

                int ret = CallsUnmanagedDll.XmlRequest(inXML, ref outXML);
                return ret;
            }
            catch (Exception exc)
            {
                outXML = exc.Message;
                return 10;
            }
        }
    }
}
