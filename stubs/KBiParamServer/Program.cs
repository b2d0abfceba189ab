// Stand-in for the Kactus application server: hosts IKBiParamWCF over net.tcp with an in-memory provider store, no database.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiParamBD.ServiceReference;

namespace KBiParamServer
{
    public class Servidor : ServiceHost
    {
        #region "Estado compartido por todas las sesiones"
        public readonly IDictionary<string, string> Usuarios;
        public readonly int SegundosInactividad;
        public readonly ConcurrentDictionary<string, List<byte[]>> Paquetes = new ConcurrentDictionary<string, List<byte[]>>();
        public readonly ConcurrentDictionary<string, string> Comandos = new ConcurrentDictionary<string, string>();
        public readonly ConcurrentQueue<string> Salidas = new ConcurrentQueue<string>();
        public int Sesiones;
        #endregion

        Servidor(int puerto, int segundosInactividad, IDictionary<string, string> usuarios)
            : base(typeof(SesionKBiParam), new Uri("net.tcp://localhost:" + puerto + "/KBiParam"))
        {
            Usuarios = usuarios;
            SegundosInactividad = segundosInactividad;
            // El TcpChannelListener de Mono puede perder el aviso de una conexión que llega mientras empieza a esperar,
            // y no la atiende hasta que vence ReceiveTimeout (10 minutos por omisión): un segundo acota esa espera.
            // Bajo Mono ReceiveTimeout no cierra las sesiones inactivas; de eso se encarga Actividad().
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            binding.ReceiveTimeout = TimeSpan.FromSeconds(1);
            AddServiceEndpoint(typeof(IKBiParamWCF), binding, "");
        }

        public static Servidor Iniciar(int puerto, int segundosInactividad, IDictionary<string, string> usuarios)
        {
            Servidor servidor = new Servidor(puerto, segundosInactividad, usuarios);
            servidor.Open();
            return servidor;
        }

        static void Main(string[] args)
        {
            Dictionary<string, string> usuarios = args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
            Iniciar(int.Parse(args[0]), int.Parse(args[1]), usuarios);
            Console.WriteLine("KBiParamServer escuchando en net.tcp://localhost:" + args[0] + "/KBiParam");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class SesionKBiParam : IKBiParamWCF
    {
        readonly Servidor servidor = (Servidor)OperationContext.Current.Host;
        bool iniciada;
        object empresa;
        Timer inactividad;

        // Como el servidor real, aborta la sesión que pasa más de SegundosInactividad sin llamadas.
        void Actividad()
        {
            if (inactividad == null)
            {
                IContextChannel canal = OperationContext.Current.Channel;
                inactividad = new Timer(e => canal.Abort());
            }
            inactividad.Change(servidor.SegundosInactividad * 1000, Timeout.Infinite);
        }

        void Verificar()
        {
            Actividad();
            if (!iniciada)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        #region "Metodos de IAPPServer "
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Verificar();
            List<byte[]> paquetes = servidor.Paquetes.GetOrAdd(ProviderName, p => new List<byte[]>());
            lock (paquetes)
            {
                paquetes.Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Verificar();
            List<byte[]> paquetes;
            if (!servidor.Paquetes.TryGetValue(ProviderName, out paquetes))
            {
                paquetes = new List<byte[]>();
            }
            lock (paquetes)
            {
                RecsOut = paquetes.Count;
                OwnerData = string.Join(",", Params);
                return paquetes.SelectMany(p => p).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Verificar();
            return string.Join(",", servidor.Paquetes.Keys.Union(servidor.Comandos.Keys).OrderBy(n => n));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar();
            string comando;
            servidor.Comandos.TryGetValue(ProviderName, out comando);
            return comando;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Verificar();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar();
            servidor.Comandos[ProviderName] = CommandText;
        }
        #endregion

        #region "Metodos de IKBiParam "
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Actividad();
            string clave;
            if (servidor.Usuarios.TryGetValue((string)pDataIN[0], out clave) && clave == (string)pDataIN[1])
            {
                iniciada = true;
                pDataOUT = new object[] { pDataIN[0], Interlocked.Increment(ref servidor.Sesiones) };
                pStError = "";
                return 0;
            }
            pDataOUT = null;
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pDataIN;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Actividad();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar();
            servidor.Salidas.Enqueue(pStCodProg);
            Console.WriteLine("Salida del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar();
            string sentencia = (string)pDataIN[0];
            if (string.IsNullOrEmpty(sentencia))
            {
                pDataOUT = null;
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = new object[] { empresa, sentencia };
            pStError = "";
            return 0;
        }
        #endregion
    }
}
