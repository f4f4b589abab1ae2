namespace RallaLix.VellaVel {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeleteNetworkNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(InviteNetworkNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AddNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(NetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(UpdateMemberContactNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SignupNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeleteNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeclineNetworkInviteNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(NetworkNotification))]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public abstract partial class Notification {
        
        private System.Nullable<long> idField;
        
        private System.Nullable<int> typeField;
        
        private string usernameField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<long> id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<int> type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeleteNetworkNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AddNetworkMemberNotification))]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SignupNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(UpdateMemberContactNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeleteNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeclineNetworkInviteNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(NetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(InviteNetworkNotification))]
    public abstract partial class NetworkNotification : Notification {
        
        private System.Nullable<long> networkField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public System.Nullable<long> network {
            get {
                return this.networkField;
            }
            set {
                this.networkField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public partial class DeleteNetworkNotification : NetworkNotification {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public partial class InviteNetworkNotification : NetworkNotification {
    }
}
