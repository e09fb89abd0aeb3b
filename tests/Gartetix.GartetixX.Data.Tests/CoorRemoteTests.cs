/*
 * Exercises CoorRemoteClient over basic HTTP against a CoorRemoteHost started inside the test. The
 * test logs on, writes a contact, reads it back by external key, logs off and expects a
 * FaultException for a call made after log-off. The test body runs on a fresh thread whose
 * exception is rethrown with its original stack trace.
 */
using System.ServiceModel;
using Gartetix.GartetixX.Data.CoorRemote;
using Xunit;

namespace Gartetix.GartetixX.Data.Tests
{
    // CoorRemoteClient gegen den Stand-in des Kooperationsdienstes (stubs/CoorRemote) auf 127.0.0.1
    public class CoorRemoteTests
    {
        /// <summary>
        /// Uses the host's own address; cookies must be kept so the session from LogOnUser applies
        /// to the later calls.
        /// </summary>
        private static CoorRemoteClient NewClient(DevXAdapter.BkmService.CoorRemoteHost aHost)
        {
            // Die Sitzung des Dienstes läuft über ein Cookie
            return new CoorRemoteClient(new BasicHttpBinding { AllowCookies = true }, new EndpointAddress(aHost.Address));
        }

        // mono's WCF-Client lässt auf seinem Thread einen abgeschlossenen TransactionScope zurück: eigener Thread je Test
        private static void OnOwnThread(System.Action aTest)
        {
            System.Exception vError = null;
            var vThread = new System.Threading.Thread(() => { try { aTest(); } catch (System.Exception ex) { vError = ex; } });
            vThread.Start();
            // Join has no timeout, so a hanging call blocks the test.
            vThread.Join();
            // ExceptionDispatchInfo rethrows the thread's exception with its original stack trace
            // instead of a new one.
            if (vError != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(vError).Throw();
        }

        [Fact]
        public void WriteContact_IsReadBackAfterLogOn() => OnOwnThread(() =>
        {
            // Disposing the host at the end of the block shuts the service down after the client
            // is closed.
            using (var vHost = new DevXAdapter.BkmService.CoorRemoteHost())
            {
                var vClient = NewClient(vHost);
                Assert.True(vClient.LogOnUser("127.0.0.1", "Bkm", "Meier", "geheim"));
                Assert.True(vClient.WriteContact(new[] { new ContactData { ExternalKey = "K-1", Name1 = "Muster GmbH", City = "Linz" } }));

                var vRead = vClient.ReadContact(new ContactData { ExternalKey = "K-1" });

                Assert.Equal("Muster GmbH", Assert.Single(vRead).Name1);
                Assert.Equal("Linz", vRead[0].City);
                Assert.True(vClient.LogOff());
                // After LogOff the session is gone, so even this read is rejected with a fault.
                Assert.Throws<FaultException>(() => vClient.ReadContact(null));
                vClient.Close();
            }
        });
    }
}
