/*
 * Declares the COM-visible interface of operations that KNmActen exposes beyond its IAppServer
 * members: choosing the server host and port, logging in, and passing object arrays to server
 * operations.
 */
using System.Runtime.InteropServices;

namespace KNmActenBD
{
    [ComVisible(true), Guid("F010D0FB-C602-408C-B336-E2C4534455BD")]
    public interface IKNmActen
    {

        /// <summary>
        /// Must be called before any other member, because it creates the channel that every other
        /// call goes through.
        /// </summary>
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
