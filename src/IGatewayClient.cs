using System;
using System.Runtime.InteropServices;

namespace ProgramGateway
{
    /// <summary>
    /// The interface Guid and member order fix the layout that early-bound clients use, so add
    /// members only at the end.
    /// </summary>
    [ComVisible(true)]
    [Guid("AF86F38B-6CD1-4D29-AAD4-209E89FDE9F8")]

    public interface IGatewayClient
    {
        /// <summary>
        /// This must be called first. It creates the channel that every other member uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
		
    }
}
