namespace AlvoZa.Crm.ExternalView.Service.CrmOnlineDiscovery {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30128.1")]
    public delegate void ExecuteCompletedEventHandler(object sender, ExecuteCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    [System.FlagsAttribute()]
    public enum ClientTypes {
        
        /// <remarks/>
        OutlookLaptop = 1,
        
        /// <remarks/>
        OutlookDesktop = 2,
        
        /// <remarks/>
        DataMigration = 4,
        
        /// <remarks/>
        OutlookConfiguration = 8,
        
        /// <remarks/>
        DataMigrationConfiguration = 16,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public enum EndUserNotificationClient {
        
        /// <remarks/>
        None = 0,
        
        /// <remarks/>
        WebApplication = 1,
        
        /// <remarks/>
        Portal = 2,
        
        /// <remarks/>
        Outlook = 3,
        
        /// <remarks/>
        Email = 4,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30128.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CrmDiscoveryServiceSoap", Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Response))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(Request))]
    public partial class CrmDiscoveryService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public CrmDiscoveryService() {
            this.Url = global::AlvoZa.Crm.ExternalView.Service.Properties.Settings.Default.AlvoZa_Crm_ExternalView_Service_CrmOnlineDiscovery_CrmDiscoveryService;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2007/CrmDiscoveryService/Execute", RequestNamespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService", ResponseNamespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Response")]
        public Response Execute(Request Request) {
            object[] results = this.Invoke("Execute", new object[] {
                        Request});
            return ((Response)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveCrmTicketRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrievePolicyRequest))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public abstract partial class Request {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrievePolicyRequest : Request {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrieveCrmTicketRequest : Request {
        
        private string organizationNameField;
        
        private string passportTicketField;
        
        /// <remarks/>
        public string OrganizationName {
            get {
                return this.organizationNameField;
            }
            set {
                this.organizationNameField = value;
            }
        }
        
        /// <remarks/>
        public string PassportTicket {
            get {
                return this.passportTicketField;
            }
            set {
                this.passportTicketField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrieveCrmTicketResponse))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(RetrievePolicyResponse))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public abstract partial class Response {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrievePolicyResponse : Response {
        
        private string policyField;
        
        /// <remarks/>
        public string Policy {
            get {
                return this.policyField;
            }
            set {
                this.policyField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class RetrieveCrmTicketResponse : Response {
        
        private OrganizationDetail organizationDetailField;
        
        private string crmTicketField;
        
        private string expirationDateField;
        
        /// <remarks/>
        public OrganizationDetail OrganizationDetail {
            get {
                return this.organizationDetailField;
            }
            set {
                this.organizationDetailField = value;
            }
        }
        
        /// <remarks/>
        public string CrmTicket {
            get {
                return this.crmTicketField;
            }
            set {
                this.crmTicketField = value;
            }
        }
        
        /// <remarks/>
        public string ExpirationDate {
            get {
                return this.expirationDateField;
            }
            set {
                this.expirationDateField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30128.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public partial class OrganizationDetail {
        
        private string organizationNameField;
        
        private string crmServiceUrlField;
        
        /// <remarks/>
        public string OrganizationName {
            get {
                return this.organizationNameField;
            }
            set {
                this.organizationNameField = value;
            }
        }
        
        /// <remarks/>
        public string CrmServiceUrl {
            get {
                return this.crmServiceUrlField;
            }
            set {
                this.crmServiceUrlField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30128.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ExecuteCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ExecuteCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public Response Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((Response)(this.results[0]));
            }
        }
    }
}
