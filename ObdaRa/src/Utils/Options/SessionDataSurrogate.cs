/*
 * Two data-contract surrogates, one based on the XML encoded-string surrogate and one on its JSON
 * variant. Both store a SessionData as a small contract with a single SessionInfo string that
 * holds the object's Base64 form. On write, any SessionData is swapped for that contract, and on
 * read the string is turned back into a SessionData. Every other type is passed on to the base
 * surrogate. The two classes differ only in their base class.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;

using NorvaLor;

namespace ObdaRa.Utils.Options
{
    /// <summary>
    /// Wire form of a SessionData: its one member appears as SessionInfo and carries the Base64
    /// text.
    /// </summary>
    [DataContract]
    class SessionDataSurrogated
    {
        [DataMember(Name = "SessionInfo")]
        public string Data;
    }

    public class SessionDataSurrogate : EncodedStringSurrogate
    {
        public override Type GetDataContractType(Type type)
        {
            // IsAssignableFrom also matches subclasses of SessionData, so they are written with
            // the same contract.
            if (typeof(SessionData).IsAssignableFrom(type))
            {
                return typeof(SessionDataSurrogated);
            }
            return base.GetDataContractType(type);
        }

        public override object GetObjectToSerialize(object obj, Type targetType)
        {
            if (obj is SessionData)
            {
                return new SessionDataSurrogated { Data = ((SessionData)obj).ToBase64String() };
            }
            return base.GetObjectToSerialize(obj, targetType);
        }

        public override object GetDeserializedObject(object obj, Type targetType)
        {
            if (obj is SessionDataSurrogated)
            {
                SessionDataSurrogated pa = (SessionDataSurrogated)obj;
                // Rebuilds the object from the Base64 text. The result is a new SessionData, not
                // the instance that was written.
                return pa.Data.FromBase64String<SessionData>();
            }
            return base.GetDeserializedObject(obj, targetType);
        }

        // This method returns the XML Schema type of an imported XML representation
        public override Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            // Maps the contract name back to SessionData when a schema is imported.
            if (typeName.Equals("SessionDataSurrogated"))
            {
                return typeof(SessionData);
            }
            return base.GetReferencedTypeOnImport(typeName, typeNamespace, customData);
        }
    }

    /// <summary>
    /// Same mapping as SessionDataSurrogate, built on the JSON encoded-string surrogate.
    /// RemoteOptions passes SessionDataSurrogate to both its XML and its JSON calls.
    /// </summary>
    public class SessionDataJsonSurrogate : EncodedStringJsonSurrogate
    {
        public override Type GetDataContractType(Type type)
        {
            if (typeof(SessionData).IsAssignableFrom(type))
            {
                return typeof(SessionDataSurrogated);
            }
            return base.GetDataContractType(type);
        }

        public override object GetObjectToSerialize(object obj, Type targetType)
        {
            if (obj is SessionData)
            {
                return new SessionDataSurrogated { Data = ((SessionData)obj).ToBase64String() };
            }
            return base.GetObjectToSerialize(obj, targetType);
        }

        public override object GetDeserializedObject(object obj, Type targetType)
        {
            if (obj is SessionDataSurrogated)
            {
                SessionDataSurrogated pa = (SessionDataSurrogated)obj;
                return pa.Data.FromBase64String<SessionData>();
            }
            return base.GetDeserializedObject(obj, targetType);
        }

        // This method returns the XML Schema type of an imported XML representation
        public override Type GetReferencedTypeOnImport(string typeName, string typeNamespace, object customData)
        {
            if (typeName.Equals("SessionDataSurrogated"))
            {
                return typeof(SessionData);
            }
            return base.GetReferencedTypeOnImport(typeName, typeNamespace, customData);
        }
    }
}
