/*
 * SOAP client for a remote service whose constructor picks the endpoint host and proxy from
 * CodePlus.exe.config. Each remote operation has a blocking method plus a Begin/End pair. init
 * creates the config file with defaults when it is absent, then reads the host, proxy and flags
 * through GlobalSetting.AppConfigGet, so Url and Proxy are set once per instance and config edits
 * only reach instances built afterwards. Every call sends its arguments in declaration order and
 * casts the first returned element to bool or string. Six of the nine operations also pass
 * userName, hashPassWord and sessionID.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Net;
using RALLANOR.CodePlus;
using System.Windows.Forms;
using System.IO;

namespace RALLANOR.CodePlus.WebServices {
    
    
    /// <summary>
    /// The binding attribute names the SOAP binding and namespace that each SoapRpcMethod attribute
    /// below repeats; DebuggerStepThrough makes the debugger step over these members.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="CodePlusSoap", Namespace="http://www.snippetshare.example/services/")]
    public class CodePlusOnNet : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// All endpoint and proxy setup happens here, so every new instance reads the config file
        /// again.
        /// </summary>
        public CodePlusOnNet() 
        {
            init();
        }

        /// <summary>
        /// These locals hold built-in defaults, but once the file exists every value comes from
        /// AppConfigGet, which returns an empty string for a missing key, so a missing
        /// InternetServicesUri entry gives an empty host rather than this default.
        /// </summary>
        private void init()
        {
            string internetUri = "www.snippetshare.example";
            string proxy = string.Empty;
            int proxyPort = 80;
            bool enableProxy = false;
            bool sameAsIESetting = true;

            // Creating the file first guarantees that the reads below find every key, with the
            // values CreateAppConfigFile writes.
            if (!File.Exists(Application.StartupPath + @"\CodePlus.exe.config"))
            {
                GlobalSetting.CreateAppConfigFile();
            }
            try
            {
                internetUri = GlobalSetting.AppConfigGet("InternetServicesUri");

                proxy = GlobalSetting.AppConfigGet("Proxy");
                // TryParse writes 0 when parsing fails, so a missing or non-numeric ProxyPort
                // leaves proxyPort at 0, not 80.
                int.TryParse(GlobalSetting.AppConfigGet("ProxyPort"), out proxyPort);
                // The comparison is exact and case-sensitive, so a stored "True" counts as false.
                enableProxy = GlobalSetting.AppConfigGet("EnableCustomProxy") == "true";
                sameAsIESetting = GlobalSetting.AppConfigGet("SameAsInternetSettings") == "true";
            }
            catch { }

            this.Url = "http://" + internetUri + "/services/codeplus.asmx";

            // Following the system settings takes priority. When SameAsInternetSettings is true,
            // EnableCustomProxy and the custom Proxy entries are ignored even if the system proxy
            // is off, and in that case Proxy is left unset.
            if (sameAsIESetting)
            {
                GlobalSetting.IEProxy iEProxy = GlobalSetting.IEProxySetting;
                if (iEProxy.Enable)
                {
                    // Uses the server and port parsed by IEProxySetting, so a system value that
                    // fell back to an empty server gives an empty host here.
                    base.Proxy = new System.Net.WebProxy(iEProxy.Server, iEProxy.Port);
                    return;
                }
            }
            else if (enableProxy)
            {
                // Uses the Proxy and ProxyPort entries; with the defaults from CreateAppConfigFile
                // these are an empty host and port 0, but they are reached only after
                // SameAsInternetSettings is turned off.
                base.Proxy = new System.Net.WebProxy(proxy, proxyPort);
            }
        }
        
        /// <summary>
        /// Blocking call. Invoke serializes userName, posts to Url through the chosen proxy, and
        /// raises SoapException on a server fault. The first element of the reply is the boolean
        /// answer.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/CheckUserExist", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public bool CheckUserExist(string userName) {
            object[] results = this.Invoke("CheckUserExist", new object[] {
                        userName});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Starts the same request without blocking; callback runs on completion, and asyncState
        /// comes back through the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginCheckUserExist(string userName, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckUserExist", new object[] {
                        userName}, callback, asyncState);
        }
        
        /// <summary>
        /// Needs the IAsyncResult from BeginCheckUserExist; it waits for the reply and rethrows any
        /// error from the request.
        /// </summary>
        public bool EndCheckUserExist(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/CreateNewUser", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public bool CreateNewUser(string userName, string passWord, string trueName, string nickName, string sex, string qq, string email) {
            // Invoke matches the array to the method's parameters by position, so the seven values
            // must stay in the same order as the signature.
            object[] results = this.Invoke("CreateNewUser", new object[] {
                        userName,
                        passWord,
                        trueName,
                        nickName,
                        sex,
                        qq,
                        email});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Non-blocking form of CreateNewUser; the array order must match the synchronous version's
        /// parameters.
        /// </summary>
        public System.IAsyncResult BeginCreateNewUser(string userName, string passWord, string trueName, string nickName, string sex, string qq, string email, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CreateNewUser", new object[] {
                        userName,
                        passWord,
                        trueName,
                        nickName,
                        sex,
                        qq,
                        email}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes BeginCreateNewUser and unwraps the boolean reply.
        /// </summary>
        public bool EndCreateNewUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends the user name, an already-hashed password and a session id, and returns the
        /// service's boolean answer; the same three values go with the later calls.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/CheckIn", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public bool CheckIn(string userName, string hashPassWord, string sessionID) {
            object[] results = this.Invoke("CheckIn", new object[] {
                        userName,
                        hashPassWord,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Starts CheckIn without blocking; pair it with EndCheckIn.
        /// </summary>
        public System.IAsyncResult BeginCheckIn(string userName, string hashPassWord, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("CheckIn", new object[] {
                        userName,
                        hashPassWord,
                        sessionID}, callback, asyncState);
        }
        
        /// <summary>
        /// Waits for the CheckIn reply and rethrows any error from the request.
        /// </summary>
        public bool EndCheckIn(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends fourteen values: eleven describing the item, ending with the byte type, then the
        /// three credential values. The boolean reply is the only result.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/ShareCode", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public bool ShareCode(string cataLogCode, string code, string title, string lang, string condition, string oS, string keyWord, string info, string content, string filePath, byte type, string userName, string hashPassWord, string sessionID) {
            object[] results = this.Invoke("ShareCode", new object[] {
                        cataLogCode,
                        code,
                        title,
                        lang,
                        condition,
                        oS,
                        keyWord,
                        info,
                        content,
                        filePath,
                        type,
                        userName,
                        hashPassWord,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous ShareCode; the fourteen values keep the same order as the synchronous call.
        /// </summary>
        public System.IAsyncResult BeginShareCode(string cataLogCode, string code, string title, string lang, string condition, string oS, string keyWord, string info, string content, string filePath, byte type, string userName, string hashPassWord, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ShareCode", new object[] {
                        cataLogCode,
                        code,
                        title,
                        lang,
                        condition,
                        oS,
                        keyWord,
                        info,
                        content,
                        filePath,
                        type,
                        userName,
                        hashPassWord,
                        sessionID}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes BeginShareCode and unwraps the boolean reply.
        /// </summary>
        public bool EndShareCode(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/GetLastVersion", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public string GetLastVersion() {
            // An operation with no parameters still passes an empty array to Invoke.
            object[] results = this.Invoke("GetLastVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetLastVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetLastVersion", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// Completes BeginGetLastVersion and casts the first reply element to string.
        /// </summary>
        public string EndGetLastVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Filters by catalog code and a byte state and returns the whole list as one string; no
        /// parsing happens in this client.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/GetCatalogCodeList", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public string GetCatalogCodeList(string cataLogCode, byte state, string userName, string hashPassWord, string sessionID) {
            object[] results = this.Invoke("GetCatalogCodeList", new object[] {
                        cataLogCode,
                        state,
                        userName,
                        hashPassWord,
                        sessionID});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous GetCatalogCodeList with the same five values in the same order.
        /// </summary>
        public System.IAsyncResult BeginGetCatalogCodeList(string cataLogCode, byte state, string userName, string hashPassWord, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCatalogCodeList", new object[] {
                        cataLogCode,
                        state,
                        userName,
                        hashPassWord,
                        sessionID}, callback, asyncState);
        }
        
        public string EndGetCatalogCodeList(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Identifies the item by an integer codeId and sends the new state byte along with the
        /// credentials.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/UpdateCodeState", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public bool UpdateCodeState(int codeId, byte state, string userName, string hashPassWord, string sessionID) {
            object[] results = this.Invoke("UpdateCodeState", new object[] {
                        codeId,
                        state,
                        userName,
                        hashPassWord,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous UpdateCodeState; pair it with EndUpdateCodeState.
        /// </summary>
        public System.IAsyncResult BeginUpdateCodeState(int codeId, byte state, string userName, string hashPassWord, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UpdateCodeState", new object[] {
                        codeId,
                        state,
                        userName,
                        hashPassWord,
                        sessionID}, callback, asyncState);
        }
        
        public bool EndUpdateCodeState(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Removes the item identified by codeId; the boolean reply is the service's answer.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/DeleteCode", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public bool DeleteCode(int codeId, string userName, string hashPassWord, string sessionID) {
            object[] results = this.Invoke("DeleteCode", new object[] {
                        codeId,
                        userName,
                        hashPassWord,
                        sessionID});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Asynchronous DeleteCode with codeId followed by the three credential values.
        /// </summary>
        public System.IAsyncResult BeginDeleteCode(int codeId, string userName, string hashPassWord, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("DeleteCode", new object[] {
                        codeId,
                        userName,
                        hashPassWord,
                        sessionID}, callback, asyncState);
        }
        
        public bool EndDeleteCode(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Returns the catalog as a single string for the given credentials.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.snippetshare.example/services/GetCodeCatalog", RequestNamespace="http://www.snippetshare.example/services/", ResponseNamespace="http://www.snippetshare.example/services/")]
        public string GetCodeCatalog(string userName, string hashPassWord, string sessionID) {
            object[] results = this.Invoke("GetCodeCatalog", new object[] {
                        userName,
                        hashPassWord,
                        sessionID});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetCodeCatalog(string userName, string hashPassWord, string sessionID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetCodeCatalog", new object[] {
                        userName,
                        hashPassWord,
                        sessionID}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes BeginGetCodeCatalog, waiting for the reply and rethrowing any error from the
        /// request.
        /// </summary>
        public string EndGetCodeCatalog(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
    
}
