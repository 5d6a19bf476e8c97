// Stand-in for the IAppServer interface of the MIDAS type library that the COM client program
// uses. Only the members that KNmRpata implements are here; the real interop assembly (also named
// Midas) takes the place of this project where the client program is installed.
using System;

namespace Midas
{
    public interface IAppServer
    {
        Object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount,
            ref Object OwnerData);
        Object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText,
            ref Object Params, ref Object OwnerData);
        Object AS_DataRequest(String ProviderName, Object Data);
        Object AS_GetProviderNames();
        Object AS_GetParams(String ProviderName, ref Object OwnerData);
        Object AS_RowRequest(String ProviderName, Object Row, int RequestType, ref Object OwnerData);
        void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData);
    }
}
