/*
 * Declares the COM-visible interface, fixed by its GUID, through which COM clients set the
 * server's host and port, log in and call the server operations. Array arguments are typed as
 * object, and the implementation casts them to object[].
 */
using System;
using System.Runtime.InteropServices;

namespace QualeNia
{
    [Guid("3A726E82-BE3E-4D13-A7AD-A55B3B1CA2F7")]
    [ComVisible(true)]
    public interface IAppServerFacade
    {
        void Set_Appserver(string host, string port);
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
