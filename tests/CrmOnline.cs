using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Xml.Linq;
using CrmOnlineStandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the CRM Online stand-in on the port that App.config names, with the shipped sample
    /// data. Its tickets last one minute, so the service never caches one (it keeps a ticket until
    /// five minutes before it expires) and each test signs in with the credentials it gives.
    /// </summary>
    public sealed class CrmOnlineFixture : IDisposable
    {
        private readonly CrmOnlineServer server;

        public CrmOnlineFixture()
        {
            // Mono's System.Web puts its own configuration system in place when the SOAP client
            // first loads it; outside ASP.NET that one hides this test's App.config, so the client
            // configuration system is put back.
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object clientConfigSystem = configSystem.GetValue(null);
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            configSystem.SetValue(null, clientConfigSystem);

            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.xml");
            server = new CrmOnlineServer("http://127.0.0.1:5556/", data, 1);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Makes the call in a new application domain whose configuration has one appSettings
        /// value replaced, as an edited Web.config gives it.
        /// </summary>
        public static string WithAppSetting(string key, string value, Func<string> call)
        {
            XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            config.Descendants("add").Single(a => (string)a.Attribute("key") == key).SetAttributeValue("value", value);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            config.Save(path);
            AppDomain domain = AppDomain.CreateDomain("settings", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = path });
            try
            {
                domain.SetData("call", call);
                domain.DoCallBack(Call);
                return (string)domain.GetData("result");
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(path);
            }
        }

        private static void Call()
        {
            AppDomain.CurrentDomain.SetData("result", ((Func<string>)AppDomain.CurrentDomain.GetData("call"))());
        }

        /// <summary>
        /// The view result without its declaration, and the full names of its rows.
        /// </summary>
        public static XElement Parse(string viewData, out string[] names)
        {
            XElement result = XDocument.Parse(viewData).Root;
            names = result.Elements("result").Select(r => (string)r.Element("fullname")).ToArray();
            return result;
        }
    }

    [CollectionDefinition("CrmOnline")]
    public class CrmOnlineCollection : ICollectionFixture<CrmOnlineFixture>
    {
    }
}
