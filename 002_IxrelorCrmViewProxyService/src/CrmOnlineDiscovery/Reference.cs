namespace Ixrelor.Crm.ViewProxy.Service.CrmOnlineDiscovery {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.21006.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2007/CrmDiscoveryService")]
    public enum EndUserNotificationClient {
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        WebApplication,
        
        /// <remarks/>
        Portal,
        
        /// <remarks/>
        Outlook,
        
        /// <remarks/>
        Email,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.21006.1")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.21006.1")]
    public delegate void ExecuteCompletedEventHandler(object sender, global::AlvoZa.Crm.ExternalView.Service.CrmOnlineDiscovery.ExecuteCompletedEventArgs e);
}
