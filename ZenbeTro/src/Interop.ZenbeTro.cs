/*
 * Declares a COM-creatable class so managed code can construct the native encoder with new, then
 * set or read its codec and configuration, with every string passed as a BSTR.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZenbeTro
{


    /// <summary>
    /// The Guid is the class identifier the runtime uses to create the native object on
    /// construction.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9076EA1C-18D7-4B57-8AD6-C99ADB8EE83D")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    public class XSplitVideoEncoderDSClass : IVideoEncoderConfig, XSplitVideoEncoderDS
    {
        /// <summary>
        /// There is no managed body; the runtime forwards each call to the native object's
        /// interface method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SetCodec([In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Codec);
        /// <summary>
        /// The native side allocates the returned BSTR; the marshaler converts it to a string and
        /// frees it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void GetCodec([Out, MarshalAs(UnmanagedType.BStr)] out string Codec);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SetConfig([In, MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Config);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void GetConfig([Out, MarshalAs(UnmanagedType.BStr)] out string Config);
    }

}
