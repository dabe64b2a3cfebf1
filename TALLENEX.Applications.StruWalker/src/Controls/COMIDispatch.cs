/*
 * Lists the methods and property accessors that a COM object describes about itself through
 * IDispatch type information. The object is cast to IDispatch, its first type description is
 * fetched, and the function count from the type attributes sizes the result array. Each function
 * descriptor is then read in turn for its member id and invoke kind, and its name and
 * documentation string are looked up by that id. Null is returned when the object is not IDispatch
 * or gives no type information.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using TYPEATTR = System.Runtime.InteropServices.ComTypes.TYPEATTR;
using FUNCDESC = System.Runtime.InteropServices.ComTypes.FUNCDESC;
using INVOKEKIND = System.Runtime.InteropServices.ComTypes.INVOKEKIND;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public class COMIDispatch
    {
        public static MethodInformation[] GetMethodInformation(object com_obj)
        {
            IDispatch iDispatch = null;
            try
            {
                iDispatch = (IDispatch)com_obj;
            }
            catch (InvalidCastException)
            {
                return null;
            }

            ITypeInfo type_info = null;
            // The first argument must be 0 for IDispatch, and locale 0 asks for the default
            // language.
            iDispatch.GetTypeInfo(0, 0, out type_info);

            if (type_info == null)
            {
                return null;
            }

            IntPtr type_attr = IntPtr.Zero;
            type_info.GetTypeAttr(out type_attr);

            // The structure is copied into managed memory, so releasing the native attributes on
            // the next line leaves typeAttr.cFuncs usable.
            TYPEATTR typeAttr = (TYPEATTR)Marshal.PtrToStructure(type_attr, typeof(TYPEATTR));
            type_info.ReleaseTypeAttr(type_attr);
            type_attr = IntPtr.Zero;

            // One entry per function descriptor, so a property with both a getter and a setter
            // yields two entries with the same name.
            MethodInformation[] methodsInformation = new MethodInformation[typeAttr.cFuncs];

            for (int i = 0; i < typeAttr.cFuncs; i++)
            {
                IntPtr func_desc_handle = IntPtr.Zero;
                type_info.GetFuncDesc(i, out func_desc_handle);
                FUNCDESC func_desc = (FUNCDESC)Marshal.PtrToStructure(func_desc_handle, typeof(FUNCDESC));

                string name;
                string doc;
                int helpContext;
                string helpFile;
                type_info.GetDocumentation(func_desc.memid, out name, out doc, out helpContext, out helpFile);
                methodsInformation[i].m_strName = name;
                methodsInformation[i].m_strDocumentation = doc;

                // Invoke kinds other than the four below leave m_method_type at whatever value the
                // entry already holds.
                if (func_desc.invkind == INVOKEKIND.INVOKE_FUNC)
                {
                    methodsInformation[i].m_method_type = MethodType.Method;
                }
                else if (func_desc.invkind == INVOKEKIND.INVOKE_PROPERTYGET)
                {
                    methodsInformation[i].m_method_type = MethodType.Property_Getter;
                }
                else if (func_desc.invkind == INVOKEKIND.INVOKE_PROPERTYPUT)
                {
                    methodsInformation[i].m_method_type = MethodType.Property_Putter;
                }
                else if (func_desc.invkind == INVOKEKIND.INVOKE_PROPERTYPUTREF)
                {
                    methodsInformation[i].m_method_type = MethodType.Property_PutRef;
                }

                // Each descriptor is released only after its fields have been copied into
                // func_desc and used.
                type_info.ReleaseFuncDesc(func_desc_handle);
                func_desc_handle = IntPtr.Zero;
            }
            return methodsInformation;
        }
    }
}
