/*
 * Declares a record for one method's name, documentation and kind, and a managed declaration of
 * the COM IDispatch interface for reaching type information of late-bound objects.
 */
using System;
using System.Runtime.InteropServices;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public struct MethodInformation
    {
        public String m_strName;
        public String m_strDocumentation;
        public MethodType m_method_type;
    };

    /// <summary>
    /// Separates plain methods from property get, put and put-by-reference accessors.
    /// </summary>
    public enum MethodType
    {
        Method,
        Property_Getter,
        Property_Putter,
        Property_PutRef
    }

    /// <summary>
    /// The interface derives from IUnknown, so these methods must keep this order: COM matches them
    /// by vtable position.
    /// </summary>
    [ComImport()]
    [Guid("00020400-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDispatch
    {
        /// <summary>
        /// PreserveSig returns the HRESULT as the int result instead of turning failures into
        /// exceptions, so callers must check it.
        /// </summary>
        [PreserveSig]
        int GetTypeInfoCount(out int Count);
        [PreserveSig]
        int GetTypeInfo([MarshalAs(UnmanagedType.U4)] int iTInfo, [MarshalAs(UnmanagedType.U4)] int lcid, out System.Runtime.InteropServices.ComTypes.ITypeInfo typeInfo);
        [PreserveSig]
        int GetIDsOfNames(ref Guid riid, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] String[] rgsNames, int cNames, int lcid, [MarshalAs(UnmanagedType.LPArray)] int[] rgDispId);
        [PreserveSig]
        int Invoke(int dispIdMember, ref Guid riid, uint lcid, ushort wFlags, ref System.Runtime.InteropServices.ComTypes.DISPPARAMS pDispParams, out Object pVarResult, ref System.Runtime.InteropServices.ComTypes.EXCEPINFO pExcepInfo, IntPtr[] pArgErr);
    }

}
