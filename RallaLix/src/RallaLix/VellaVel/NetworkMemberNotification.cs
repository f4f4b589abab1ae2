namespace RallaLix.VellaVel {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SignupNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeleteNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(DeclineNetworkInviteNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AddNetworkMemberNotification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(UpdateMemberContactNotification))]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public abstract partial class NetworkMemberNotification : NetworkNotification {
        
        private string memberField;
        
        /// <remarks/>
        [System.Xml.Serialization.SoapElementAttribute(IsNullable=true)]
        public string member {
            get {
                return this.memberField;
            }
            set {
                this.memberField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public partial class DeleteNetworkMemberNotification : NetworkMemberNotification {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public partial class AddNetworkMemberNotification : NetworkMemberNotification {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public partial class SignupNetworkMemberNotification : NetworkMemberNotification {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public partial class UpdateMemberContactNotification : NetworkMemberNotification {
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2.notification")]
    public partial class DeclineNetworkInviteNotification : NetworkMemberNotification {
    }
}
