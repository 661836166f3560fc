#pragma warning disable 1591
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Torritix.Connections.LicensingClient.Util;
using System.Runtime.Serialization;

namespace Torritix.Connections.LicensingClient.Proxy {
    using System.Diagnostics;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum ResponseError {
        
        /// <remarks/>
        ConnectionFailed,
        
        /// <remarks/>
        LicenseDataNotFound,
        
        /// <remarks/>
        DatabaseException,
        
        /// <remarks/>
        TransactionFailureException,
        
        /// <remarks/>
        NoSufficientLicenses,
        
        /// <remarks/>
        noError,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum LicenseHealth {
        
        /// <remarks/>
        GREEN,
        
        /// <remarks/>
        YELLOW,
        
        /// <remarks/>
        RED,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class UserContext {
        
        private string userNameField;
        
        private Role currentRoleField;
        
        /// <remarks/>
        public string UserName {
            get {
                return this.userNameField;
            }
            set {
                this.userNameField = value;
            }
        }
        
        /// <remarks/>
        public Role CurrentRole {
            get {
                return this.currentRoleField;
            }
            set {
                this.currentRoleField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class Role {
        
        private string roleIDField;
        
        private string currentRoleField;

        private string rolePrivilegesField;

        private string groupNameField;

        /// <remarks/>
        public string RoleID {
            get {
                return this.roleIDField;
            }
            set {
                this.roleIDField = value;
            }
        }

        /// <remarks/>
        public string CurrentRole {
            get {
                return this.currentRoleField;
            }
            set {
                this.currentRoleField = value;
            }
        }

        /// <remarks/>
        public string RolePrivileges {
            get {
                return this.rolePrivilegesField;
            }
            set {
                this.rolePrivilegesField = value;
            }
        }

        /// <remarks/>
        public string GroupName {
            get {
                return this.groupNameField;
            }
            set {
                this.groupNameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class Description {
        
        private string languageField;
        
        private string licenseDescriptionField;

        /// <remarks/>
        public string Language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }

        /// <remarks/>
        public string LicenseDescription {
            get {
                return this.licenseDescriptionField;
            }
            set {
                this.licenseDescriptionField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class LicenseDO {
        
        private string entitlementIdField;
        
        private System.DateTime startDateField;
        
        private System.DateTime endDateField;
        
        private string licenseTypeField;
        
        private int capacityField;
        
        private bool isTransferrableField;
        
        private int availableCountField;
        
        private int nodeInUseField;
        
        private LicenseHealth licenseHealthField;
        
        private Description[] descriptionListField;
        
        private Feature[] featureListField;
        
        /// <remarks/>
        public string EntitlementId {
            get {
                return this.entitlementIdField;
            }
            set {
                this.entitlementIdField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime StartDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime EndDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        /// <remarks/>
        public string LicenseType {
            get {
                return this.licenseTypeField;
            }
            set {
                this.licenseTypeField = value;
            }
        }
        
        /// <remarks/>
        public int Capacity {
            get {
                return this.capacityField;
            }
            set {
                this.capacityField = value;
            }
        }
        
        /// <remarks/>
        public bool IsTransferrable {
            get {
                return this.isTransferrableField;
            }
            set {
                this.isTransferrableField = value;
            }
        }

        /// <remarks/>
        public int AvailableCount {
            get {
                return this.availableCountField;
            }
            set {
                this.availableCountField = value;
            }
        }

        /// <remarks/>
        public int NodeInUse {
            get {
                return this.nodeInUseField;
            }
            set {
                this.nodeInUseField = value;
            }
        }

        /// <remarks/>
        public LicenseHealth LicenseHealth {
            get {
                return this.licenseHealthField;
            }
            set {
                this.licenseHealthField = value;
            }
        }

        /// <remarks/>
        public Description[] descriptionList {
            get {
                return this.descriptionListField;
            }
            set {
                this.descriptionListField = value;
            }
        }

        /// <remarks/>
        public Feature[] featureList {
            get {
                return this.featureListField;
            }
            set {
                this.featureListField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class Feature {
        
        private string featureNameField;
        
        private bool isEnabledField;
        
        private int consumedCountField;
        
        private long uniqueTimestampField;

        /// <remarks/>
        public string FeatureName {
            get {
                return this.featureNameField;
            }
            set {
                this.featureNameField = value;
            }
        }

        /// <remarks/>
        public bool IsEnabled {
            get {
                return this.isEnabledField;
            }
            set {
                this.isEnabledField = value;
            }
        }

        /// <remarks/>
        public int consumedCount {
            get {
                return this.consumedCountField;
            }
            set {
                this.consumedCountField = value;
            }
        }

        /// <remarks/>
        public long UniqueTimestamp {
            get {
                return this.uniqueTimestampField;
            }
            set {
                this.uniqueTimestampField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class LicenseUsageStatistics {
        
        private string entitlementIdField;
        
        private int capacityField;
        
        private int availableCountField;
        
        private int nodeInUseField;
        
        private LicenseHealth licenseHealthField;
        
        private Feature[] featureListField;
        
        /// <remarks/>
        public string EntitlementId {
            get {
                return this.entitlementIdField;
            }
            set {
                this.entitlementIdField = value;
            }
        }
        
        /// <remarks/>
        public int Capacity {
            get {
                return this.capacityField;
            }
            set {
                this.capacityField = value;
            }
        }

        /// <remarks/>
        public int AvailableCount {
            get {
                return this.availableCountField;
            }
            set {
                this.availableCountField = value;
            }
        }

        /// <remarks/>
        public int NodeInUse {
            get {
                return this.nodeInUseField;
            }
            set {
                this.nodeInUseField = value;
            }
        }

        /// <remarks/>
        public LicenseHealth LicenseHealth {
            get {
                return this.licenseHealthField;
            }
            set {
                this.licenseHealthField = value;
            }
        }

        /// <remarks/>
        public Feature[] featureList {
            get {
                return this.featureListField;
            }
            set {
                this.featureListField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public class LicenseResponse {
        
        private System.DateTime expiryDateField;
        
        private bool isSuccessField;
        
        private ResponseError errorField;
        
        private string errorMessageField;
        
        private string[] devicesnotallocatedField;
        
        /// <remarks/>
        public System.DateTime ExpiryDate {
            get {
                return this.expiryDateField;
            }
            set {
                this.expiryDateField = value;
            }
        }

        /// <remarks/>
        public bool isSuccess {
            get {
                return this.isSuccessField;
            }
            set {
                this.isSuccessField = value;
            }
        }

        /// <remarks/>
        public ResponseError error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }

        /// <remarks/>
        public string errorMessage {
            get {
                return this.errorMessageField;
            }
            set {
                this.errorMessageField = value;
            }
        }

        /// <remarks/>
        public string[] devicesnotallocated {
            get {
                return this.devicesnotallocatedField;
            }
            set {
                this.devicesnotallocatedField = value;
            }
        }
    }

    [Serializable]
    public class LicensingException : Exception
    {
        #region private variables
        private ErrorType m_type;
        private Exception m_originalException;
        private string m_message;
        #endregion

        #region public properties
        /// <summary>
        /// Defines the error type
        /// </summary>
        public ErrorType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
        /// <summary>
        /// Defines the original exception
        /// </summary>
        public Exception OriginalException
        {
            get { return m_originalException; }
            set { m_originalException = value; }
        }

        /// <summary>
        /// Defines exception message
        /// </summary>
        public override string Message
        {
            get
            {
                if (m_originalException != null)
                {
                    return m_message + m_originalException.Message + "  ";
                }
                return m_message;
            }
        }
        /// <summary>
        /// Defines call stacl
        /// </summary>
        public override string StackTrace
        {
            get
            {
                if (m_originalException != null && m_originalException.StackTrace != null)
                {
                    return m_originalException.StackTrace;
                }
                #pragma warning disable 0168
                return base.StackTrace;
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Constructs a LicensingException object.
        /// </summary>
        /// <param name="message">Inital error message</param>
        public LicensingException(string message)
        {
            m_message = message;
        }

        /// <summary>
        /// Constructs a LicensingException object.
        /// </summary>
        /// <param name="originalException">Original system exception</param>
        public LicensingException(Exception originalException)
        {
            m_originalException = originalException;
        }

        /// <summary>
        /// Constructs a LicensingException object.
        /// </summary>
        /// <param name="type">Inital error type</param>
        /// <param name="originalException">Original system exception</param>
        public LicensingException(
            ErrorType type,
            Exception originalException)
        {
            m_originalException = originalException;
            this.Type = type;
        }
        /// <summary>
        /// Constructs a LicensingException object.
        /// </summary>
        /// <param name="type">Inital error type</param>
        /// <param name="message">Inital error message</param>
        public LicensingException(ErrorType type, string message)
        {
            m_message = message;
            this.Type = type;
        }
        #endregion /* constructors */
    }

    /// <summary>
    /// Licensing error reported as a SOAP server fault
    /// </summary>
    [Serializable]
    public class LicensingSoapException : SoapException, ISerializable
    {
        #region private variables
        private ErrorType m_code;
        private Exception m_originalException;
        private string m_message;
        #endregion

        #region public properties
        /// <summary>
        /// Defines additional exception data
        /// </summary>
        public override System.Collections.IDictionary Data
        {
            get { return base.Data; }
        }

        /// <summary>
        /// Defines the error code
        /// </summary>
        public ErrorType ErrCode
        {
            get { return m_code; }
            set { m_code = value; }
        }

        /// <summary>
        /// Defines the original exception
        /// </summary>
        public Exception OriginalException
        {
            get { return m_originalException; }
            set { m_originalException = value; }
        }

        /// <summary>
        /// Defines exception message
        /// </summary>
        public override string Message
        {
            get
            {
                if (m_originalException != null)
                {
                    return m_message + m_originalException.Message + "  ";
                }
                return m_message;
            }
        }

        /// <summary>
        /// Defines call stack
        /// </summary>
        public override string StackTrace
        {
            get
            {
                if (m_originalException != null && m_originalException.StackTrace != null)
                {
                    return m_originalException.StackTrace;
                }
                return base.StackTrace;
            }
        }
        #endregion

        #region serialization
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        #endregion

        #region constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public LicensingSoapException()
        {
        }

        /// <summary>
        /// Constructs a LicensingSoapException object from serialized data.
        /// </summary>
        /// <param name="info">Serialized object data</param>
        /// <param name="context">Serialization context</param>
        public LicensingSoapException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Constructs a LicensingSoapException object.
        /// </summary>
        /// <param name="code">Inital error code</param>
        /// <param name="message">Inital error message</param>
        /// <param name="customExType">Original exception</param>
        public LicensingSoapException(ErrorType code, string message, Exception customExType)
            : base(message, SoapException.ServerFaultCode)
        {
            m_code = code;
            m_message = message;
            m_originalException = customExType;
        }

        /// <summary>
        /// Constructs a LicensingSoapException object.
        /// </summary>
        /// <param name="code">Inital error code</param>
        /// <param name="message">Inital error message</param>
        public LicensingSoapException(ErrorType code, string message)
            : base(message, SoapException.ServerFaultCode)
        {
            m_code = code;
            m_message = message;
        }
        #endregion
    }

    /// <remarks/>
    [System.SerializableAttribute()]
    public enum ErrorType {
        
        /// <remarks/>
        NoError,
        
        /// <remarks/>
        LicenseDataNotFound,
        
        /// <remarks/>
        ConnectionFailed,
        
        /// <remarks/>
        CredentialsNotSet,
        
        /// <remarks/>
        AccessDenied,
        
        /// <remarks/>
        NotEnoughPriviliges,
        
        /// <remarks/>
        DatabaseException,
        
        /// <remarks/>
        NoSufficientLicenses,
        
        /// <remarks/>
        TransactionFailureException,
        
        /// <remarks/>
        Other,
    }
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    public enum ResponseCode {
        
        /// <remarks/>
        Success,
        
        /// <remarks/>
        Failure,
        
        /// <remarks/>
        NotAllowed,

        /// <remarks/>
        Unexpected,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void GetRolePrivilegesCompletedEventHandler(object sender, GetRolePrivilegesCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void GetPrivilegesCompletedEventHandler(object sender, GetPrivilegesCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void GetLicensesCompletedEventHandler(object sender, GetLicensesCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void GetLicenseCompletedEventHandler(object sender, GetLicenseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void DeleteLicenseCompletedEventHandler(object sender, DeleteLicenseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void ImportLicenseCompletedEventHandler(object sender, ImportLicenseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void ExportLicenseCompletedEventHandler(object sender, ExportLicenseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void ViewLicensesCompletedEventHandler(object sender, ViewLicensesCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void ViewLicenseStatisticsCompletedEventHandler(object sender, ViewLicenseStatisticsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void TestLicenseCompletedEventHandler(object sender, TestLicenseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void RelinquishLicenseCompletedEventHandler(object sender, RelinquishLicenseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.1432")]
    public delegate void RelinquishLicensesCompletedEventHandler(object sender, RelinquishLicensesCompletedEventArgs e);
}
#pragma warning restore 1591
