/*
 * Lazily built, process-wide singleton of the cloud options; all behaviour other than construction
 * comes from BaseOptions.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using RallaLix.Model.utils;
using RallaLix.Model.utils.Options;

namespace ObdaRa.Utils.Options
{
    public class CloudOptions : BaseOptions
    {
        private static CloudOptions instance;
        /// <summary>
        /// The first read asks BaseOptions.GetInstance to build the object. It passes the factory,
        /// the APP_CLOUD_OPTIONS setting and the listed known types, with EncodedStringSurrogate.
        /// Later reads return the same static object.
        /// </summary>
        public static CloudOptions Instance
        {
            get
            {
                // If Instance of CloudOptions is null -- trying to initialize it!
                if (instance == null)
                {
                    instance = BaseOptions.GetInstance<CloudOptions, EncodedStringSurrogate>(
                        (n) => { return new CloudOptions(n); },
                        RallaLix.Model.Properties.Settings.Default.APP_CLOUD_OPTIONS,
                        new System.Type[] { typeof(CloudOptions), typeof(BaseOptions), typeof(AppData), typeof(NetProxyData) });
                }

                return instance;
            }
        }


        public CloudOptions()
        {

        }

        public CloudOptions(XmlNode doc)
            : base(doc) { }

        public CloudOptions(CloudOptions opt)
            : base(opt) { }

    }
}
