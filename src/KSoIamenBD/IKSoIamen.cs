/*
 * Declares the COM-visible contract that the KSoIamen class implements: a call that sets the
 * server host and port, a login call, and several calls whose data travels as loosely typed
 * objects that the implementation passes on as object arrays.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KSoIamenBD.ServiceReference;
using System.ServiceModel;

namespace KSoIamenBD
{
	#region Interface
	[Guid("229AC67A-F102-4B0B-87F6-A89BACA50F3C")]
	[ComVisible(true)]
	public interface IKSoIamen
	{
		/// <summary>
		/// Must be called before any other member, because it builds the channel that every other
		/// call goes through.
		/// </summary>
		void Set_Appserver(string host, string port);
		//funciones usadas por la invocable
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		//Funciones Invocables
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
	#endregion
}
