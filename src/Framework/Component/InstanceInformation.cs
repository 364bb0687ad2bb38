namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Describes a running component instance.
    /// </summary>
    public sealed class InstanceInformation
    {
        #region Fields

        private readonly string _serviceUrl;
        private readonly string _componentName;
        private readonly string _componentKind;
        private readonly string _serverName;
        private readonly string _hostName;
        private readonly string _port;
        private readonly string _processId;
        private readonly string _implementationClassName;
        private readonly string _instanceType;
        private readonly string _assemblyVersion;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Creates the description from its values.
        /// </summary>
        public InstanceInformation(
            string serviceUrl,
            string componentName,
            string componentKind,
            string serverName,
            string hostName,
            string port,
            string processId,
            string implementationClassName,
            string instanceType,
            string assemblyVersion)
        {
            this._serviceUrl = serviceUrl;
            this._componentName = componentName;
            this._componentKind = componentKind;
            this._serverName = serverName;
            this._hostName = hostName;
            this._port = port;
            this._processId = processId;
            this._implementationClassName = implementationClassName;
            this._instanceType = instanceType;
            this._assemblyVersion = assemblyVersion;
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// The URL of the service hosting the component.
        /// </summary>
        public string ServiceUrl
        {
            get { return this._serviceUrl; }
        }

        /// <summary>
        /// The component's name.
        /// </summary>
        public string ComponentName
        {
            get { return this._componentName; }
        }

        /// <summary>
        /// The kind of component.
        /// </summary>
        public string ComponentKind
        {
            get { return this._componentKind; }
        }

        /// <summary>
        /// The name of the server hosting the component.
        /// </summary>
        public string ServerName
        {
            get { return this._serverName; }
        }

        /// <summary>
        /// The name of the host running the component.
        /// </summary>
        public string HostName
        {
            get { return this._hostName; }
        }

        /// <summary>
        /// The port the component listens on.
        /// </summary>
        public string Port
        {
            get { return this._port; }
        }

        /// <summary>
        /// The id of the process running the component.
        /// </summary>
        public string ProcessId
        {
            get { return this._processId; }
        }

        /// <summary>
        /// The assembly-qualified name of the implementation class.
        /// </summary>
        public string ImplementationClassName
        {
            get { return this._implementationClassName; }
        }

        /// <summary>
        /// The instance type (a <see cref="ComponentInstanceType"/> name).
        /// </summary>
        public string InstanceType
        {
            get { return this._instanceType; }
        }

        /// <summary>
        /// The version of the implementation's assembly.
        /// </summary>
        public string AssemblyVersion
        {
            get { return this._assemblyVersion; }
        }

        #endregion Properties
    }
}
