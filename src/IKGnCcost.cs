/*
 * Declares, under a fixed GUID, the COM-visible members that KGnCcost implements: choosing the
 * service endpoint, logging in, and the array-based calls it forwards to a remote service.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Configuration;

namespace KGnCcostBD
{
	[ComVisible(true)]
	[Guid("4436B206-6E61-4EF0-8045-2CCED26743A1")]
	public interface IKGnCcost
	{
		#region Methods
		/// <summary>
		/// Call this before every other member, since it creates the channel they all use.
		/// </summary>
		void Set_Appserver(String host, String port);
		
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic( object pDataIN, out object pDataOUT);
		System.DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT) ;
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT,out string pStError);
		#endregion
	}
}
