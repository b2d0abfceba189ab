/*
 * Declares the COM-visible contract that KBiParam implements. It chooses the server and service to
 * reach, logs a program in, and passes on generic, server-date, output, program-path, RMT, company
 * and SQL requests, with array data carried as plain object values.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KBiParamBD
{
    [ComVisible(true)]
    [GuidAttribute("ABA931CE-3359-49CC-864C-5234DBC18F59")]
    public interface IKBiParam
    {
        void Set_Appserver(string pStServidor, string pStServicio);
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
