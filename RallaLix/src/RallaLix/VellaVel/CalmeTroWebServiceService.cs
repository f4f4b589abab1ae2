namespace RallaLix.VellaVel {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.6387")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CalmeTroWebServiceV2SoapBinding", Namespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Vector))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(NotificationType))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(NotificationFlatten))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Notification))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SystemNotification))]
    public class CalmeTroWebServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback loginOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback changePasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback updateContactOperationCompleted;
        
        private System.Threading.SendOrPostCallback getContactOperationCompleted;
        
        private System.Threading.SendOrPostCallback lookupContactsOperationCompleted;
        
        private System.Threading.SendOrPostCallback addNetworkOperationCompleted;
        
        private System.Threading.SendOrPostCallback addNetworkWithTypeOperationCompleted;
        
        private System.Threading.SendOrPostCallback getNotificationsFlattenOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteNetworkOperationCompleted;
        
        private System.Threading.SendOrPostCallback inviteNetworkMemberOperationCompleted;

        private System.Threading.SendOrPostCallback inviteNetworkMemberByEmailOperationCompleted;
        
        private System.Threading.SendOrPostCallback inviteNetworkMemberByUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback acceptNetworkInviteOperationCompleted;
        
        private System.Threading.SendOrPostCallback declineNetworkInviteOperationCompleted;
        
        private System.Threading.SendOrPostCallback deleteNetworkMemberOperationCompleted;
        
        private System.Threading.SendOrPostCallback leaveNetworkOperationCompleted;
        
        private System.Threading.SendOrPostCallback getNetworksOperationCompleted;
        
        private System.Threading.SendOrPostCallback getNetworkOperationCompleted;
        
        private System.Threading.SendOrPostCallback getNotificationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback getSystemNotificationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback addNetworkWithAccessOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;

        /// <remarks/>
        public CalmeTroWebServiceService() {
            this.Url = "https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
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
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event loginCompletedEventHandler loginCompleted;
        
        /// <remarks/>
        public event deleteUserCompletedEventHandler deleteUserCompleted;
        
        /// <remarks/>
        public event changePasswordCompletedEventHandler changePasswordCompleted;
        
        /// <remarks/>
        public event updateContactCompletedEventHandler updateContactCompleted;
        
        /// <remarks/>
        public event getContactCompletedEventHandler getContactCompleted;
        
        /// <remarks/>
        public event lookupContactsCompletedEventHandler lookupContactsCompleted;
        
        /// <remarks/>
        public event addNetworkCompletedEventHandler addNetworkCompleted;
        
        /// <remarks/>
        public event addNetworkWithTypeCompletedEventHandler addNetworkWithTypeCompleted;
        
        /// <remarks/>
        public event getNotificationsFlattenCompletedEventHandler getNotificationsFlattenCompleted;
        
        /// <remarks/>
        public event deleteNetworkCompletedEventHandler deleteNetworkCompleted;
        
        /// <remarks/>
        public event inviteNetworkMemberCompletedEventHandler inviteNetworkMemberCompleted;
        
        /// <remarks/>
        public event inviteNetworkMemberByEmailCompletedEventHandler inviteNetworkMemberByEmailCompleted;
        
        /// <remarks/>
        public event inviteNetworkMemberByUserCompletedEventHandler inviteNetworkMemberByUserCompleted;
        
        /// <remarks/>
        public event acceptNetworkInviteCompletedEventHandler acceptNetworkInviteCompleted;
        
        /// <remarks/>
        public event declineNetworkInviteCompletedEventHandler declineNetworkInviteCompleted;
        
        /// <remarks/>
        public event deleteNetworkMemberCompletedEventHandler deleteNetworkMemberCompleted;
        
        /// <remarks/>
        public event leaveNetworkCompletedEventHandler leaveNetworkCompleted;
        
        /// <remarks/>
        public event getNetworksCompletedEventHandler getNetworksCompleted;
        
        /// <remarks/>
        public event getNetworkCompletedEventHandler getNetworkCompleted;
        
        /// <remarks/>
        public event getNotificationsCompletedEventHandler getNotificationsCompleted;
        
        /// <remarks/>
        public event getSystemNotificationsCompletedEventHandler getSystemNotificationsCompleted;
        
        /// <remarks/>
        public event addNetworkWithAccessCompletedEventHandler addNetworkWithAccessCompleted;

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void login(string in0) {
            this.Invoke("login", new object[] {
                        in0});
        }
        
        /// <remarks/>
        public System.IAsyncResult Beginlogin(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("login", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public void Endlogin(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void loginAsync(string in0) {
            this.loginAsync(in0, null);
        }
        
        /// <remarks/>
        public void loginAsync(string in0, object userState) {
            if ((this.loginOperationCompleted == null)) {
                this.loginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnloginOperationCompleted);
            }
            this.InvokeAsync("login", new object[] {
                        in0}, this.loginOperationCompleted, userState);
        }
        
        private void OnloginOperationCompleted(object arg) {
            if ((this.loginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.loginCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void deleteUser(string in0) {
            this.Invoke("deleteUser", new object[] {
                        in0});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteUser(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteUser", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteUserAsync(string in0) {
            this.deleteUserAsync(in0, null);
        }
        
        /// <remarks/>
        public void deleteUserAsync(string in0, object userState) {
            if ((this.deleteUserOperationCompleted == null)) {
                this.deleteUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteUserOperationCompleted);
            }
            this.InvokeAsync("deleteUser", new object[] {
                        in0}, this.deleteUserOperationCompleted, userState);
        }
        
        private void OndeleteUserOperationCompleted(object arg) {
            if ((this.deleteUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteUserCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void changePassword(string in0, string in1) {
            this.Invoke("changePassword", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginchangePassword(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("changePassword", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndchangePassword(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void changePasswordAsync(string in0, string in1) {
            this.changePasswordAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void changePasswordAsync(string in0, string in1, object userState) {
            if ((this.changePasswordOperationCompleted == null)) {
                this.changePasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnchangePasswordOperationCompleted);
            }
            this.InvokeAsync("changePassword", new object[] {
                        in0,
                        in1}, this.changePasswordOperationCompleted, userState);
        }
        
        private void OnchangePasswordOperationCompleted(object arg) {
            if ((this.changePasswordCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.changePasswordCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void updateContact(Contact in0) {
            this.Invoke("updateContact", new object[] {
                        in0});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateContact(Contact in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateContact", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateContact(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateContactAsync(Contact in0) {
            this.updateContactAsync(in0, null);
        }
        
        /// <remarks/>
        public void updateContactAsync(Contact in0, object userState) {
            if ((this.updateContactOperationCompleted == null)) {
                this.updateContactOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateContactOperationCompleted);
            }
            this.InvokeAsync("updateContact", new object[] {
                        in0}, this.updateContactOperationCompleted, userState);
        }
        
        private void OnupdateContactOperationCompleted(object arg) {
            if ((this.updateContactCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.updateContactCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getContactReturn")]
        public Contact getContact(string in0) {
            object[] results = this.Invoke("getContact", new object[] {
                        in0});
            return ((Contact)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetContact(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getContact", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public Contact EndgetContact(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Contact)(results[0]));
        }
        
        /// <remarks/>
        public void getContactAsync(string in0) {
            this.getContactAsync(in0, null);
        }
        
        /// <remarks/>
        public void getContactAsync(string in0, object userState) {
            if ((this.getContactOperationCompleted == null)) {
                this.getContactOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetContactOperationCompleted);
            }
            this.InvokeAsync("getContact", new object[] {
                        in0}, this.getContactOperationCompleted, userState);
        }
        
        private void OngetContactOperationCompleted(object arg) {
            if ((this.getContactCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getContactCompleted(this, new getContactCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("lookupContactsReturn")]
        public Contact[] lookupContacts(Contact in0) {
            object[] results = this.Invoke("lookupContacts", new object[] {
                        in0});
            return ((Contact[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginlookupContacts(Contact in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("lookupContacts", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public Contact[] EndlookupContacts(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Contact[])(results[0]));
        }
        
        /// <remarks/>
        public void lookupContactsAsync(Contact in0) {
            this.lookupContactsAsync(in0, null);
        }
        
        /// <remarks/>
        public void lookupContactsAsync(Contact in0, object userState) {
            if ((this.lookupContactsOperationCompleted == null)) {
                this.lookupContactsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnlookupContactsOperationCompleted);
            }
            this.InvokeAsync("lookupContacts", new object[] {
                        in0}, this.lookupContactsOperationCompleted, userState);
        }
        
        private void OnlookupContactsOperationCompleted(object arg) {
            if ((this.lookupContactsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.lookupContactsCompleted(this, new lookupContactsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addNetworkReturn")]
        public Network addNetwork(string in0, string in1, string[] in2) {
            object[] results = this.Invoke("addNetwork", new object[] {
                        in0,
                        in1,
                        in2});
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddNetwork(string in0, string in1, string[] in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addNetwork", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public Network EndaddNetwork(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public void addNetworkAsync(string in0, string in1, string[] in2) {
            this.addNetworkAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void addNetworkAsync(string in0, string in1, string[] in2, object userState) {
            if ((this.addNetworkOperationCompleted == null)) {
                this.addNetworkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddNetworkOperationCompleted);
            }
            this.InvokeAsync("addNetwork", new object[] {
                        in0,
                        in1,
                        in2}, this.addNetworkOperationCompleted, userState);
        }
        
        private void OnaddNetworkOperationCompleted(object arg) {
            if ((this.addNetworkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addNetworkCompleted(this, new addNetworkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addNetworkWithTypeReturn")]
        public Network addNetworkWithType(string in0, string in1, string[] in2, int in3) {
            object[] results = this.Invoke("addNetworkWithType", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddNetworkWithType(string in0, string in1, string[] in2, int in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addNetworkWithType", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        /// <remarks/>
        public Network EndaddNetworkWithType(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public void addNetworkWithTypeAsync(string in0, string in1, string[] in2, int in3) {
            this.addNetworkWithTypeAsync(in0, in1, in2, in3, null);
        }
        
        /// <remarks/>
        public void addNetworkWithTypeAsync(string in0, string in1, string[] in2, int in3, object userState) {
            if ((this.addNetworkWithTypeOperationCompleted == null)) {
                this.addNetworkWithTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddNetworkWithTypeOperationCompleted);
            }
            this.InvokeAsync("addNetworkWithType", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.addNetworkWithTypeOperationCompleted, userState);
        }
        
        private void OnaddNetworkWithTypeOperationCompleted(object arg) {
            if ((this.addNetworkWithTypeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addNetworkWithTypeCompleted(this, new addNetworkWithTypeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNotificationsFlattenReturn")]
        public object[] getNotificationsFlatten(string in0) {
            object[] results = this.Invoke("getNotificationsFlatten", new object[] {
                        in0});
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetNotificationsFlatten(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNotificationsFlatten", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public object[] EndgetNotificationsFlatten(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public void getNotificationsFlattenAsync(string in0) {
            this.getNotificationsFlattenAsync(in0, null);
        }
        
        /// <remarks/>
        public void getNotificationsFlattenAsync(string in0, object userState) {
            if ((this.getNotificationsFlattenOperationCompleted == null)) {
                this.getNotificationsFlattenOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetNotificationsFlattenOperationCompleted);
            }
            this.InvokeAsync("getNotificationsFlatten", new object[] {
                        in0}, this.getNotificationsFlattenOperationCompleted, userState);
        }
        
        private void OngetNotificationsFlattenOperationCompleted(object arg) {
            if ((this.getNotificationsFlattenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getNotificationsFlattenCompleted(this, new getNotificationsFlattenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void deleteNetwork(long in0) {
            this.Invoke("deleteNetwork", new object[] {
                        in0});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteNetwork(long in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteNetwork", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteNetwork(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteNetworkAsync(long in0) {
            this.deleteNetworkAsync(in0, null);
        }
        
        /// <remarks/>
        public void deleteNetworkAsync(long in0, object userState) {
            if ((this.deleteNetworkOperationCompleted == null)) {
                this.deleteNetworkOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteNetworkOperationCompleted);
            }
            this.InvokeAsync("deleteNetwork", new object[] {
                        in0}, this.deleteNetworkOperationCompleted, userState);
        }
        
        private void OndeleteNetworkOperationCompleted(object arg) {
            if ((this.deleteNetworkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteNetworkCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("inviteNetworkMemberReturn")]
        public Member inviteNetworkMember(long in0, string in1) {
            object[] results = this.Invoke("inviteNetworkMember", new object[] {
                        in0,
                        in1});
            return ((Member)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegininviteNetworkMember(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("inviteNetworkMember", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public Member EndinviteNetworkMember(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Member)(results[0]));
        }
        
        /// <remarks/>
        public void inviteNetworkMemberAsync(long in0, string in1) {
            this.inviteNetworkMemberAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void inviteNetworkMemberAsync(long in0, string in1, object userState) {
            if ((this.inviteNetworkMemberOperationCompleted == null)) {
                this.inviteNetworkMemberOperationCompleted = new System.Threading.SendOrPostCallback(this.OninviteNetworkMemberOperationCompleted);
            }
            this.InvokeAsync("inviteNetworkMember", new object[] {
                        in0,
                        in1}, this.inviteNetworkMemberOperationCompleted, userState);
        }
        
        private void OninviteNetworkMemberOperationCompleted(object arg) {
            if ((this.inviteNetworkMemberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.inviteNetworkMemberCompleted(this, new inviteNetworkMemberCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("inviteNetworkMemberByEmailReturn")]
        public Member inviteNetworkMemberByEmail(long in0, string in1) {
            object[] results = this.Invoke("inviteNetworkMemberByEmail", new object[] {
                        in0,
                        in1});
            return ((Member)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegininviteNetworkMemberByEmail(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("inviteNetworkMemberByEmail", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public Member EndinviteNetworkMemberByEmail(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Member)(results[0]));
        }
        
        /// <remarks/>
        public void inviteNetworkMemberByEmailAsync(long in0, string in1) {
            this.inviteNetworkMemberByEmailAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void inviteNetworkMemberByEmailAsync(long in0, string in1, object userState) {
            if ((this.inviteNetworkMemberByEmailOperationCompleted == null)) {
                this.inviteNetworkMemberByEmailOperationCompleted = new System.Threading.SendOrPostCallback(this.OninviteNetworkMemberByEmailOperationCompleted);
            }
            this.InvokeAsync("inviteNetworkMemberByEmail", new object[] {
                        in0,
                        in1}, this.inviteNetworkMemberByEmailOperationCompleted, userState);
        }
        
        private void OninviteNetworkMemberByEmailOperationCompleted(object arg) {
            if ((this.inviteNetworkMemberByEmailCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.inviteNetworkMemberByEmailCompleted(this, new inviteNetworkMemberByEmailCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("inviteNetworkMemberByUserReturn")]
        public Member inviteNetworkMemberByUser(long in0, User in1, Contact in2) {
            object[] results = this.Invoke("inviteNetworkMemberByUser", new object[] {
                        in0,
                        in1,
                        in2});
            return ((Member)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegininviteNetworkMemberByUser(long in0, User in1, Contact in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("inviteNetworkMemberByUser", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public Member EndinviteNetworkMemberByUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Member)(results[0]));
        }
        
        /// <remarks/>
        public void inviteNetworkMemberByUserAsync(long in0, User in1, Contact in2) {
            this.inviteNetworkMemberByUserAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void inviteNetworkMemberByUserAsync(long in0, User in1, Contact in2, object userState) {
            if ((this.inviteNetworkMemberByUserOperationCompleted == null)) {
                this.inviteNetworkMemberByUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OninviteNetworkMemberByUserOperationCompleted);
            }
            this.InvokeAsync("inviteNetworkMemberByUser", new object[] {
                        in0,
                        in1,
                        in2}, this.inviteNetworkMemberByUserOperationCompleted, userState);
        }
        
        private void OninviteNetworkMemberByUserOperationCompleted(object arg) {
            if ((this.inviteNetworkMemberByUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.inviteNetworkMemberByUserCompleted(this, new inviteNetworkMemberByUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void acceptNetworkInvite(long in0, string in1) {
            this.Invoke("acceptNetworkInvite", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginacceptNetworkInvite(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("acceptNetworkInvite", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndacceptNetworkInvite(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void acceptNetworkInviteAsync(long in0, string in1) {
            this.acceptNetworkInviteAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void acceptNetworkInviteAsync(long in0, string in1, object userState) {
            if ((this.acceptNetworkInviteOperationCompleted == null)) {
                this.acceptNetworkInviteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnacceptNetworkInviteOperationCompleted);
            }
            this.InvokeAsync("acceptNetworkInvite", new object[] {
                        in0,
                        in1}, this.acceptNetworkInviteOperationCompleted, userState);
        }
        
        private void OnacceptNetworkInviteOperationCompleted(object arg) {
            if ((this.acceptNetworkInviteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.acceptNetworkInviteCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void declineNetworkInvite(long in0, string in1) {
            this.Invoke("declineNetworkInvite", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeclineNetworkInvite(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("declineNetworkInvite", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeclineNetworkInvite(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void declineNetworkInviteAsync(long in0, string in1) {
            this.declineNetworkInviteAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void declineNetworkInviteAsync(long in0, string in1, object userState) {
            if ((this.declineNetworkInviteOperationCompleted == null)) {
                this.declineNetworkInviteOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeclineNetworkInviteOperationCompleted);
            }
            this.InvokeAsync("declineNetworkInvite", new object[] {
                        in0,
                        in1}, this.declineNetworkInviteOperationCompleted, userState);
        }
        
        private void OndeclineNetworkInviteOperationCompleted(object arg) {
            if ((this.declineNetworkInviteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.declineNetworkInviteCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void deleteNetworkMember(long in0, string in1) {
            this.Invoke("deleteNetworkMember", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteNetworkMember(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteNetworkMember", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteNetworkMember(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteNetworkMemberAsync(long in0, string in1) {
            this.deleteNetworkMemberAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void deleteNetworkMemberAsync(long in0, string in1, object userState) {
            if ((this.deleteNetworkMemberOperationCompleted == null)) {
                this.deleteNetworkMemberOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteNetworkMemberOperationCompleted);
            }
            this.InvokeAsync("deleteNetworkMember", new object[] {
                        in0,
                        in1}, this.deleteNetworkMemberOperationCompleted, userState);
        }
        
        private void OndeleteNetworkMemberOperationCompleted(object arg) {
            if ((this.deleteNetworkMemberCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteNetworkMemberCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        public void leaveNetwork(long in0, string in1) {
            this.Invoke("leaveNetwork", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginleaveNetwork(long in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("leaveNetwork", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndleaveNetwork(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void leaveNetworkAsync(long in0, string in1) {
            this.leaveNetworkAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void leaveNetworkAsync(long in0, string in1, object userState) {
            if ((this.leaveNetworkOperationCompleted == null)) {
                this.leaveNetworkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnleaveNetworkOperationCompleted);
            }
            this.InvokeAsync("leaveNetwork", new object[] {
                        in0,
                        in1}, this.leaveNetworkOperationCompleted, userState);
        }
        
        private void OnleaveNetworkOperationCompleted(object arg) {
            if ((this.leaveNetworkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.leaveNetworkCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNetworksReturn")]
        public object[] getNetworks(string in0) {
            object[] results = this.Invoke("getNetworks", new object[] {
                        in0});
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetNetworks(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNetworks", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public object[] EndgetNetworks(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public void getNetworksAsync(string in0) {
            this.getNetworksAsync(in0, null);
        }
        
        /// <remarks/>
        public void getNetworksAsync(string in0, object userState) {
            if ((this.getNetworksOperationCompleted == null)) {
                this.getNetworksOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetNetworksOperationCompleted);
            }
            this.InvokeAsync("getNetworks", new object[] {
                        in0}, this.getNetworksOperationCompleted, userState);
        }
        
        private void OngetNetworksOperationCompleted(object arg) {
            if ((this.getNetworksCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getNetworksCompleted(this, new getNetworksCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNetworkReturn")]
        public Network getNetwork(long in0) {
            object[] results = this.Invoke("getNetwork", new object[] {
                        in0});
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetNetwork(long in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNetwork", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public Network EndgetNetwork(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public void getNetworkAsync(long in0) {
            this.getNetworkAsync(in0, null);
        }
        
        /// <remarks/>
        public void getNetworkAsync(long in0, object userState) {
            if ((this.getNetworkOperationCompleted == null)) {
                this.getNetworkOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetNetworkOperationCompleted);
            }
            this.InvokeAsync("getNetwork", new object[] {
                        in0}, this.getNetworkOperationCompleted, userState);
        }
        
        private void OngetNetworkOperationCompleted(object arg) {
            if ((this.getNetworkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getNetworkCompleted(this, new getNetworkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNotificationsReturn")]
        public object[] getNotifications(string in0) {
            object[] results = this.Invoke("getNotifications", new object[] {
                        in0});
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetNotifications(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNotifications", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public object[] EndgetNotifications(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public void getNotificationsAsync(string in0) {
            this.getNotificationsAsync(in0, null);
        }
        
        /// <remarks/>
        public void getNotificationsAsync(string in0, object userState) {
            if ((this.getNotificationsOperationCompleted == null)) {
                this.getNotificationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetNotificationsOperationCompleted);
            }
            this.InvokeAsync("getNotifications", new object[] {
                        in0}, this.getNotificationsOperationCompleted, userState);
        }
        
        private void OngetNotificationsOperationCompleted(object arg) {
            if ((this.getNotificationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getNotificationsCompleted(this, new getNotificationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getSystemNotificationsReturn")]
        public object[] getSystemNotifications() {
            object[] results = this.Invoke("getSystemNotifications", new object[0]);
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetSystemNotifications(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSystemNotifications", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public object[] EndgetSystemNotifications(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((object[])(results[0]));
        }
        
        /// <remarks/>
        public void getSystemNotificationsAsync() {
            this.getSystemNotificationsAsync(null);
        }
        
        /// <remarks/>
        public void getSystemNotificationsAsync(object userState) {
            if ((this.getSystemNotificationsOperationCompleted == null)) {
                this.getSystemNotificationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSystemNotificationsOperationCompleted);
            }
            this.InvokeAsync("getSystemNotifications", new object[0], this.getSystemNotificationsOperationCompleted, userState);
        }
        
        private void OngetSystemNotificationsOperationCompleted(object arg) {
            if ((this.getSystemNotificationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSystemNotificationsCompleted(this, new getSystemNotificationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2" +
            "", ResponseNamespace="https://peernetwork.example/peernetwork/services/CalmeTroWebServiceV2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addNetworkWithAccessReturn")]
        public Network addNetworkWithAccess(string in0, string in1, string[] in2, string in3) {
            object[] results = this.Invoke("addNetworkWithAccess", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddNetworkWithAccess(string in0, string in1, string[] in2, string in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addNetworkWithAccess", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        /// <remarks/>
        public Network EndaddNetworkWithAccess(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Network)(results[0]));
        }
        
        /// <remarks/>
        public void addNetworkWithAccessAsync(string in0, string in1, string[] in2, string in3) {
            this.addNetworkWithAccessAsync(in0, in1, in2, in3, null);
        }
        
        /// <remarks/>
        public void addNetworkWithAccessAsync(string in0, string in1, string[] in2, string in3, object userState) {
            if ((this.addNetworkWithAccessOperationCompleted == null)) {
                this.addNetworkWithAccessOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddNetworkWithAccessOperationCompleted);
            }
            this.InvokeAsync("addNetworkWithAccess", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.addNetworkWithAccessOperationCompleted, userState);
        }
        
        private void OnaddNetworkWithAccessOperationCompleted(object arg) {
            if ((this.addNetworkWithAccessCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addNetworkWithAccessCompleted(this, new addNetworkWithAccessCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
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
}
