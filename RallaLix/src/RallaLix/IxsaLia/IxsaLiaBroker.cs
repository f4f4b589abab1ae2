namespace RallaLix.IxsaLia
{
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    [WebServiceBindingAttribute(Name="CalmeTroRegWebServiceV2SoapBinding", Namespace="https://peernetwork.service.example/peernetwork/services/CalmeTroRegWebServiceV2")]
    [DesignerCategoryAttribute("code")]
    [GeneratedCodeAttribute("System.Web.Services", "2.0.50727.6387")]
    [DebuggerStepThroughAttribute()]
    public class CalmeTroRegWebServiceService : SoapHttpClientProtocol
    {
        private bool useDefaultCredentialsSetExplicitly;

        public CalmeTroRegWebServiceService() {
            this.Url = "https://peernetwork.service.example/peernetwork/services/CalmeTroRegWebServiceV2";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public event registerUserCompletedEventHandler registerUserCompleted;

        public event registerUserByUsernameCompletedEventHandler registerUserByUsernameCompleted;

        [SoapRpcMethod("", RequestNamespace="https://peernetwork.service.example/peernetwork/services/CalmeTroRegWebServiceV2", ResponseNamespace="https://peernetwork.service.example/peernetwork/services/CalmeTroRegWebServiceV2")]
        public void registerUser(User in0, Contact in1) {
            this.Invoke("registerUser", new object[] {
                        in0,
                        in1});
        }
        
        public System.IAsyncResult BeginregisterUser(User in0, Contact in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("registerUser", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        public void EndregisterUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void registerUserAsync(User in0, Contact in1) {
            this.registerUserAsync(in0, in1, null);
        }
        private System.Threading.SendOrPostCallback registerUserOperationCompleted;

        public void registerUserAsync(User in0, Contact in1, object userState) {
            if ((this.registerUserOperationCompleted == null)) {
                this.registerUserOperationCompleted = new System.Threading.SendOrPostCallback(OnregisterUserOperationCompleted);
            }
            this.InvokeAsync("registerUser", new object[] {
                        in0,
                        in1}, this.registerUserOperationCompleted, userState);
        }
        
        private void OnregisterUserOperationCompleted(object arg) {
            if ((this.registerUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.registerUserCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [SoapRpcMethod("", RequestNamespace="https://peernetwork.service.example/peernetwork/services/CalmeTroRegWebServiceV2", ResponseNamespace="https://peernetwork.service.example/peernetwork/services/CalmeTroRegWebServiceV2")]
        public void registerUserByUsername(string in0, string in1, User in2, Contact in3) {
            this.Invoke("registerUserByUsername", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
        }
        
        public System.IAsyncResult BeginregisterUserByUsername(string in0, string in1, User in2, Contact in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("registerUserByUsername", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        public void EndregisterUserByUsername(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void registerUserByUsernameAsync(string in0, string in1, User in2, Contact in3) {
            this.registerUserByUsernameAsync(in0, in1, in2, in3, null);
        }
        private System.Threading.SendOrPostCallback registerUserByUsernameOperationCompleted;

        public void registerUserByUsernameAsync(string in0, string in1, User in2, Contact in3, object userState) {
            if ((this.registerUserByUsernameOperationCompleted == null)) {
                this.registerUserByUsernameOperationCompleted = new System.Threading.SendOrPostCallback(OnregisterUserByUsernameOperationCompleted);
            }
            this.InvokeAsync("registerUserByUsername", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.registerUserByUsernameOperationCompleted, userState);
        }
        
        private void OnregisterUserByUsernameOperationCompleted(object arg) {
            if ((this.registerUserByUsernameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.registerUserByUsernameCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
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
    public class Phone {
        
        private string areaCodeField;
        
        private string countryCodeField;
        
        private string extensionField;
        
        private long? idField;
        
        private string miscInfoField;
        
        private string prefixField;
        
        private string suffixField;
        
        [SoapElementAttribute(IsNullable=true)]
        public string areaCode {
            get {
                return this.areaCodeField;
            }
            set {
                this.areaCodeField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string countryCode {
            get {
                return this.countryCodeField;
            }
            set {
                this.countryCodeField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string extension {
            get {
                return this.extensionField;
            }
            set {
                this.extensionField = value;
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
        public string miscInfo {
            get {
                return this.miscInfoField;
            }
            set {
                this.miscInfoField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string prefix {
            get {
                return this.prefixField;
            }
            set {
                this.prefixField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string suffix {
            get {
                return this.suffixField;
            }
            set {
                this.suffixField = value;
            }
        }
    }
    
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2")]
    [SoapIncludeAttribute(typeof(PersonContact))]
    [SoapIncludeAttribute(typeof(DeviceContact))]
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
    
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2")]
    public class PersonContact : Contact {
        
        private Address addressField;
        
        private Phone businessPhoneField;
        
        private Phone cellPhoneField;
        
        private Phone homePhoneField;
        
        [SoapElementAttribute(IsNullable=true)]
        public Address address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public Phone businessPhone {
            get {
                return this.businessPhoneField;
            }
            set {
                this.businessPhoneField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public Phone cellPhone {
            get {
                return this.cellPhoneField;
            }
            set {
                this.cellPhoneField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public Phone homePhone {
            get {
                return this.homePhoneField;
            }
            set {
                this.homePhoneField = value;
            }
        }
    }
    
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2")]
    public class Address {
        
        private string cityField;
        
        private string countryField;
        
        private int? countryCodeField;
        
        private string countyField;
        
        private long? idField;
        
        private string stateField;
        
        private int? stateCodeField;
        
        private string streetAddress1Field;
        
        private string streetAddress2Field;
        
        private string zipCodeField;
        
        [SoapElementAttribute(IsNullable=true)]
        public string city {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string country {
            get {
                return this.countryField;
            }
            set {
                this.countryField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public int? countryCode {
            get {
                return this.countryCodeField;
            }
            set {
                this.countryCodeField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string county {
            get {
                return this.countyField;
            }
            set {
                this.countyField = value;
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
        public string state {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public int? stateCode {
            get {
                return this.stateCodeField;
            }
            set {
                this.stateCodeField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string streetAddress1 {
            get {
                return this.streetAddress1Field;
            }
            set {
                this.streetAddress1Field = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string streetAddress2 {
            get {
                return this.streetAddress2Field;
            }
            set {
                this.streetAddress2Field = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string zipCode {
            get {
                return this.zipCodeField;
            }
            set {
                this.zipCodeField = value;
            }
        }
    }
    
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [GeneratedCodeAttribute("System.Xml", "2.0.50727.6387")]
    [SoapTypeAttribute(Namespace="urn:com.calmetro.websvc.ds.v2")]
    public class DeviceContact : Contact {
        
        private string makeField;
        
        private string modelField;
        
        private string serialNumberField;
        
        [SoapElementAttribute(IsNullable=true)]
        public string make {
            get {
                return this.makeField;
            }
            set {
                this.makeField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
            }
        }
        
        [SoapElementAttribute(IsNullable=true)]
        public string serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
    }
}
