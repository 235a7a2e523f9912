/*
 * The native encoder's interface and the coclass interface that names XSplitVideoEncoderDSClass,
 * as a type-library import declares them; each call goes to the COM object.
 */
using System.Runtime.InteropServices;

namespace ZenbeTro
{
    [ComImport]
    [Guid("20C1E789-FEC8-4B78-A549-778E4DA74901")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVideoEncoderConfig
    {
        void SetCodec([In, MarshalAs(UnmanagedType.BStr)] string Codec);
        void GetCodec([Out, MarshalAs(UnmanagedType.BStr)] out string Codec);
        void SetConfig([In, MarshalAs(UnmanagedType.BStr)] string Config);
        void GetConfig([Out, MarshalAs(UnmanagedType.BStr)] out string Config);
    }

    [ComImport]
    [Guid("20C1E789-FEC8-4B78-A549-778E4DA74901")]
    [CoClass(typeof(XSplitVideoEncoderDSClass))]
    public interface XSplitVideoEncoderDS : IVideoEncoderConfig
    {
    }
}
