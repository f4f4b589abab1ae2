namespace RallaLix.VellaVel
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2")]
    public class User {
        
        private int? channelField;
        
        private string passwordField;
        
        private string refererField;
        
        private int? statusField;
        
        private int? typeField;
        
        private string usernameField;
        
        [SoapElementAttribute(IsNullable=true)]
        public int? channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string referer {
            get {
                return this.refererField;
            }
            set {
                this.refererField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public int? status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public int? type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
    }
    
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2")]
    public class Contact {
        
        private string aliasField;
        
        private string emailField;
        
        private string fnameField;
        
        private long? idField;
        
        private string lnameField;
        
        private int? typeField;
        
        private int? userStatusField;
        
        private string usernameField;
        
        [SoapElementAttribute(IsNullable=true)]
        public string alias {
            get {
                return this.aliasField;
            }
            set {
                this.aliasField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string email {
            get {
                return this.emailField;
            }
            set {
                this.emailField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string fname {
            get {
                return this.fnameField;
            }
            set {
                this.fnameField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public long? id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string lname {
            get {
                return this.lnameField;
            }
            set {
                this.lnameField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public int? type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public int? userStatus {
            get {
                return this.userStatusField;
            }
            set {
                this.userStatusField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string username {
            get {
                return this.usernameField;
            }
            set {
                this.usernameField = value;
            }
        }
    }
}
