// Stand-in for the Kactus application server, the WCF service behind IKNmTaralWCF: it answers each
// call from its own input, with no business logic. Started as: mono KNmTaralServer.exe PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KNmTaralBD.ServiceReference;

namespace KNmTaralServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmTaralWCF : IKNmTaralWCF
    {
        public static List<string> gSalidas = new List<string>();
        private static Dictionary<string, List<object>> gFilas = new Dictionary<string, List<object>>();
        private static Dictionary<string, object> gParametros = new Dictionary<string, object>();
        private string g_usuario;
        private object g_empresa;

        private static string Texto(object pValor)
        {
            object[] arreglo = pValor as object[];
            return arreglo == null ? Convert.ToString(pValor) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }

        private void Registrar(string pStOperacion, bool pBlValidar, params object[] pEntradas)
        {
            Console.WriteLine(pStOperacion + " " + string.Join(" ", pEntradas.Select(Texto)));
            if (pBlValidar && g_usuario == null)
            {
                throw new FaultException("No hay una sesión activa: ingrese primero con ProgramLogin");
            }
        }

        private static List<object> Filas(string pStProveedor)
        {
            List<object> filas;
            if (!gFilas.TryGetValue(pStProveedor, out filas))
            {
                filas = new List<object>();
                gFilas[pStProveedor] = filas;
            }
            return filas;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", false, (object)pDataIN);
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacío: no se puede ingresar";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", true, (object)pDataIN);
            g_empresa = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", true, (object)pDataIN);
            pDataOUT = new object[] { g_usuario, g_empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", true, pStCodProg);
            lock (gSalidas)
            {
                gSalidas.Add(pStCodProg);
                Console.WriteLine("  programas que salieron: " + string.Join(", ", gSalidas));
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", true, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", true, (object)pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", true, (object)pDataIN);
            string sentencia = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (sentencia == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", true, ProviderName, Delta, MaxErrors);
            lock (gFilas)
            {
                Filas(ProviderName).AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", true, ProviderName, Count, Options, CommandText, Params);
            object[] filas;
            lock (gFilas)
            {
                filas = Filas(ProviderName).ToArray();
            }
            if (Count >= 0)
            {
                filas = filas.Take(Count).ToArray();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames", true);
            lock (gFilas)
            {
                return string.Join(",", gFilas.Where(proveedor => proveedor.Value.Count > 0).Select(proveedor => proveedor.Key));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", true, ProviderName, CommandText, Params);
            lock (gParametros)
            {
                gParametros[ProviderName] = Params;
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", true, ProviderName);
            lock (gParametros)
            {
                object parametros;
                gParametros.TryGetValue(ProviderName, out parametros);
                return parametros;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", true, ProviderName, Row, RequestType);
            lock (gFilas)
            {
                return Filas(ProviderName).FirstOrDefault(fila => Equals(((object[])fila)[0], Row));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", true, ProviderName, Data);
            return Data;
        }
    }

    public static class Programa
    {
        public static ServiceHost Hospedar(string pStPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(KNmTaralWCF));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmTaralWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pStPuerto + "/KNmTaralWCF");
            TiposConocidos.Aplicar(endpoint);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Hospedar(args[0]);
            Console.WriteLine("Servidor Kactus (stand-in) en net.tcp://localhost:" + args[0] + "/KNmTaralWCF; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }
    }
}
