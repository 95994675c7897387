// Stand-in for the application server, which can't be had: it hosts IKNmCarelWCF over net.tcp
// so that KNmCarel can run against it. Plain answers made from each call's input and from the
// session's state; no database behind it. Start: mono AppServer.exe <puerto>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KNmCarelBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServer : IKNmCarelWCF
    {
        // Los proveedores son compartidos por todas las sesiones.
        private static readonly Dictionary<string, List<object>> registros = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, string> comandos = new Dictionary<string, string>();
        private string usuario;
        private object empresa;

        static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(AppServer));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmCarelWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/IKNmCarelWCF");
            foreach (var operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorConArreglos(operacion));
            }
            host.Description.Behaviors.Add(new ManejadorErrores());
            host.Open();
            Console.WriteLine("AppServer escuchando en " + endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Prints the call as one line and, but for ProgramLogin, refuses a session that has not
        /// logged in.
        /// </summary>
        private void Registra(string operacion, params object[] argumentos)
        {
            Console.WriteLine("{0} [{1}] {2}", operacion, usuario, string.Join(" ", argumentos.Select(Texto)));
            if (usuario == null && operacion != "ProgramLogin")
            {
                throw new FaultException("La sesión no ha ingresado: ejecute ProgramLogin primero");
            }
        }

        private static string Texto(object valor)
        {
            var arreglo = valor as object[];
            return arreglo != null ? "{" + string.Join(", ", arreglo.Select(Texto)) + "}" : (valor ?? "null").ToString();
        }

        private static List<object> Registros(string ProviderName)
        {
            List<object> lista;
            if (!registros.TryGetValue(ProviderName, out lista))
            {
                lista = registros[ProviderName] = new List<object>();
            }
            return lista;
        }

        /// <summary>
        /// Every call succeeds here with ErrorCount 0 and a null result, whatever the Delta holds,
        /// where a Midas provider applies the delta and returns the records it could not apply,
        /// counting them in ErrorCount.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registra("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (registros)
            {
                Registros(ProviderName).Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registra("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            object[] resultado;
            lock (registros)
            {
                var lista = Registros(ProviderName);
                resultado = (Count < 0 ? lista : lista.Take(Count)).ToArray();
            }
            RecsOut = resultado.Length;
            return resultado;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registra("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registra("AS_GetProviderNames");
            lock (registros)
            {
                return string.Join(",", registros.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registra("AS_GetParams", ProviderName);
            string comando;
            lock (comandos)
            {
                comandos.TryGetValue(ProviderName, out comando);
            }
            return comando;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registra("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registra("AS_Execute", ProviderName, CommandText, Params);
            lock (comandos)
            {
                comandos[ProviderName] = CommandText;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registra("ProgramLogin", pDataIN);
            string usu = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string clave = pDataIN != null && pDataIN.Length > 1 ? pDataIN[1] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(usu) || string.IsNullOrEmpty(clave))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = usu;
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registra("Generic", pDataIN);
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registra("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registra("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registra("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(codigo => (object)new object[] { codigo, pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registra("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registra("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registra("EjecutarSQL", pDataIN);
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }

    /// <summary>
    /// Mono's service side ignores ServiceKnownType(typeof(object[])) on synchronous operations,
    /// so the serializers are made with that known type.
    /// </summary>
    public class SerializadorConArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorConArreglos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    /// <summary>
    /// Mono cannot write a fault without a named code, and its fault reply lacks RelatesTo, so the
    /// fault message is built here from the exception's reason.
    /// </summary>
    public class ManejadorErrores : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            var falla = MessageFault.CreateFault(new FaultCode("Sender"), error.Message);
            fault = Message.CreateMessage(version, falla, null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher despachador in serviceHostBase.ChannelDispatchers)
            {
                despachador.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }
}
