/*
 * Declares the COM-visible contract, under a fixed interface GUID, for the methods that KNmCarel
 * implements besides the AS_ members. Its parameters are loosely typed objects, which KNmCarel
 * casts to object arrays before forwarding them to the WCF channel.
 */
using System;
using System.Runtime.InteropServices;
using KNmCarelBD.ServiceReference;
namespace KNmCarelBD
{
    [GuidAttribute("920CE7EA-889F-4811-9C38-3C50C92EAD9E")]
    [ComVisible(true)]
    public interface IKNmCarel
    {
        void Set_Appserver(String valueA, String valueB);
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
