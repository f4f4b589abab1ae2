// Stand-in for the product's servers (which can't be had here): the SOAP 1.1 rpc/encoded layer.
// The (de)serializers are built from the client proxy's own methods, so the proxy classes and their
// attributes are the contract: one members mapping for each method's parameters (in0..inN, in the
// RequestNamespace) and one for its return ({method}Return, in the ResponseNamespace).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace Backend
{
    // A failure the caller is told about as a SOAP fault (or an admin error).
    class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }
    }

    class SoapContract
    {
        public const string EnvelopeNs = "http://schemas.xmlsoap.org/soap/envelope/";
        public const string EncodingNs = "http://schemas.xmlsoap.org/soap/encoding/";

        private class Operation
        {
            public XmlSerializer Request;
            public XmlSerializer Response;
            public bool HasReturn;
        }

        private readonly Dictionary<string, Operation> operations = new Dictionary<string, Operation>();
        private readonly string serviceNs;

        public SoapContract(Type proxy)
        {
            var binding = (System.Web.Services.WebServiceBindingAttribute)Attribute.GetCustomAttribute(proxy, typeof(System.Web.Services.WebServiceBindingAttribute));
            serviceNs = binding != null ? binding.Namespace : "";
            var importer = new SoapReflectionImporter();
            importer.IncludeTypes(proxy);
            var names = new List<string>();
            var mappings = new List<XmlMapping>();
            foreach (MethodInfo method in proxy.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                var rpc = (SoapRpcMethodAttribute)Attribute.GetCustomAttribute(method, typeof(SoapRpcMethodAttribute));
                if (rpc == null)
                {
                    continue;
                }
                var inMembers = new List<XmlReflectionMember>();
                foreach (ParameterInfo p in method.GetParameters())
                {
                    inMembers.Add(new XmlReflectionMember { MemberName = p.Name, MemberType = p.ParameterType, SoapAttributes = new SoapAttributes(p) });
                }
                var outMembers = new List<XmlReflectionMember>();
                if (method.ReturnType != typeof(void))
                {
                    outMembers.Add(new XmlReflectionMember
                    {
                        MemberName = method.Name + "Result",
                        MemberType = method.ReturnType,
                        SoapAttributes = new SoapAttributes(method.ReturnTypeCustomAttributes)
                    });
                }
                string requestName = string.IsNullOrEmpty(rpc.RequestElementName) ? method.Name : rpc.RequestElementName;
                string responseName = string.IsNullOrEmpty(rpc.ResponseElementName) ? method.Name + "Response" : rpc.ResponseElementName;
                XmlMembersMapping request = importer.ImportMembersMapping(requestName, rpc.RequestNamespace, inMembers.ToArray(), true, true);
                XmlMembersMapping response = importer.ImportMembersMapping(responseName, rpc.ResponseNamespace, outMembers.ToArray(), true, true);
                // The default key is made of the member types only; two methods alike would clash.
                request.SetKey(proxy.FullName + ":" + requestName + ":request");
                response.SetKey(proxy.FullName + ":" + requestName + ":response");
                mappings.Add(request);
                mappings.Add(response);
                names.Add(requestName);
                operations[requestName] = new Operation { HasReturn = outMembers.Count > 0 };
            }
            // One call for all mappings, so every type the proxy knows is known to each serializer.
            XmlSerializer[] serializers = XmlSerializer.FromMappings(mappings.ToArray(), proxy);
            for (int i = 0; i < names.Count; i++)
            {
                operations[names[i]].Request = serializers[2 * i];
                operations[names[i]].Response = serializers[2 * i + 1];
            }
        }

        // Reads a request envelope: the method's name and its parameters in order.
        public object[] ReadRequest(string xml, out string method)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            XmlElement body = null;
            foreach (XmlNode n in doc.DocumentElement.ChildNodes)
            {
                if (n is XmlElement && n.LocalName == "Body" && n.NamespaceURI == EnvelopeNs)
                {
                    body = (XmlElement)n;
                }
            }
            if (doc.DocumentElement.LocalName != "Envelope" || doc.DocumentElement.NamespaceURI != EnvelopeNs || body == null)
            {
                throw new ServiceException("not a SOAP 1.1 envelope");
            }
            method = null;
            foreach (XmlNode n in body.ChildNodes)
            {
                // The call is the element not marked soapenc:root="0" (those are multiRef values).
                if (n is XmlElement e && e.GetAttribute("root", EncodingNs) != "0")
                {
                    method = e.LocalName;
                    break;
                }
            }
            if (method == null || !operations.ContainsKey(method))
            {
                throw new ServiceException("no such method: " + method);
            }
            using (XmlReader r = XmlReader.Create(new StringReader(xml)))
            {
                while (r.Read())
                {
                    if (r.NodeType == XmlNodeType.Element && r.LocalName == "Body" && r.NamespaceURI == EnvelopeNs)
                    {
                        break;
                    }
                }
                r.Read();
                r.MoveToContent();
                return (object[])operations[method].Request.Deserialize(r);
            }
        }

        // Writes the response envelope for a method's return value (ignored for a void method).
        public byte[] WriteResponse(string method, object result)
        {
            Operation op = operations[method];
            return WriteEnvelope(w =>
            {
                w.WriteAttributeString("encodingStyle", EnvelopeNs, EncodingNs);
                op.Response.Serialize(w, op.HasReturn ? new object[] { result } : new object[0]);
            });
        }

        public byte[] WriteFault(string code, string message)
        {
            return WriteEnvelope(w =>
            {
                w.WriteStartElement("soap", "Fault", EnvelopeNs);
                w.WriteElementString("faultcode", "", "soap:" + code);
                w.WriteElementString("faultstring", "", message);
                w.WriteEndElement();
            });
        }

        private byte[] WriteEnvelope(Action<XmlWriter> body)
        {
            var ms = new MemoryStream();
            using (var w = new XmlTextWriter(ms, new UTF8Encoding(false)))
            {
                w.WriteStartDocument();
                w.WriteStartElement("soap", "Envelope", EnvelopeNs);
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteAttributeString("xmlns", "soapenc", null, EncodingNs);
                w.WriteAttributeString("xmlns", "tns", null, serviceNs);
                w.WriteStartElement("soap", "Body", EnvelopeNs);
                body(w);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndDocument();
            }
            return ms.ToArray();
        }
    }
}
