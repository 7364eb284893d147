// Stand-in for the application server behind IKNmCatcnWCF. The real one is a whole business
// application server with its database and is not rebuilt here: this one keeps each session's
// login, answers every call with the values it received and prints one line for each call.
namespace KNmCatcnServer
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using KactusDiscovery;
    using KNmCatcnBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmCatcnWCF : IKNmCatcnWCF
    {
        static string[] proveedores = new string[0];
        string usuario;

        /// <summary>
        /// Opens the service at net.tcp://localhost:puerto/KNmCatcnWCF, serving the named providers.
        /// </summary>
        public static ServiceHost Abrir(int puerto, params string[] nombresProveedores)
        {
            proveedores = nombresProveedores;
            ServiceHost host = new ServiceHost(typeof(KNmCatcnWCF));
            KnownTypesBehavior.Aplicar(host.AddServiceEndpoint(typeof(IKNmCatcnWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmCatcnWCF"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("KNmCatcnWCF en el puerto " + args[0] + ", proveedores: " + string.Join(", ", proveedores));
            Console.In.ReadToEnd();
            host.Close();
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        /// <summary>
        /// Prints the call and refuses it while the session has no user.
        /// </summary>
        void Recibir(string operacion, params object[] valores)
        {
            Console.WriteLine(operacion + " " + string.Join(" ", valores.Select(Texto)));
            if (usuario == null)
                throw new FaultException("No hay una sesion iniciada");
        }

        void Proveedor(string operacion, string ProviderName, params object[] valores)
        {
            Recibir(operacion, new object[] { ProviderName }.Concat(valores).ToArray());
            if (!proveedores.Contains(ProviderName))
                throw new FaultException("Proveedor desconocido: " + ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Texto(pDataIN));
            string usuarioIN = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuarioIN == "")
            {
                pDataOUT = null;
                pStError = "Usuario requerido";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Params;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest", ProviderName, (object)Data);
            return Data;
        }

        /// <summary>
        /// The contract names no known type for this operation, so an array would not cross: the
        /// list goes as one text, its names separated by commas.
        /// </summary>
        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor("AS_GetParams", ProviderName, OwnerData);
            return new object[] { ProviderName, OwnerData };
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
