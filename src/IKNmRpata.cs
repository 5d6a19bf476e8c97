/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KNmRpata implements by
 * forwarding each call to a WCF service; array data travels as untyped Object values.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmRpataBD
{
    [ComVisible(true)]
    [Guid("49A1997E-5D13-408B-9032-C09C2E39FD19")]  //ID de la interfaz Wrapper
    public interface IKNmRpata
    {
        /// <summary>
        /// Call this first: it builds the channel that every other member uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(Object p_data_in, out Object p_data_out,
                                    out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua,
            string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
