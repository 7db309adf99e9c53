/*
 * xUnit tests for the uninstaller's helpers. They cover the registry lookup of installed CorelDRAW
 * versions, PostJson against a local HttpListener, and finding and killing a process by name.
 * Registry keys, temporary files and started processes are removed in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CdrCloudPlugin;
using Microsoft.Win32;
using Xunit;

namespace Uninstaller.Tests
{
    public class UninstallerTests
    {
        [Fact]
        public void GetCdrAppListSinceX7_ListsRegisteredVersionsWhoseExeExists()
        {
            string programDir = Path.Combine(Path.GetTempPath(), "ccp-uninst-" + Guid.NewGuid().ToString("N"), "Programs64");
            Directory.CreateDirectory(programDir);
            string exe = Path.Combine(programDir, "CorelDRW.exe");
            File.WriteAllText(exe, "");
            // Version 23 points at an existing exe and version 24 at one that was never created.
            // The assertions expect 23 under "CorelDRAW 2021" and no "CorelDRAW 2022".
            string present = @"CorelDRAW.Graphic.23\shell\Open\command";
            string missing = @"CorelDRAW.Graphic.24\shell\Open\command";
            try
            {
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(present))
                    key.SetValue(null, "\"" + exe + "\" \"%1\"");
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(missing))
                    key.SetValue(null, "\"" + Path.Combine(programDir, "gone", "CorelDRW.exe") + "\" \"%1\"");

                var list = CdrUtil.GetCdrAppListSinceX7();

                // The listed value is the program folder, not the exe. FullName normalises the
                // temp path for the comparison.
                Assert.Equal(new DirectoryInfo(programDir).FullName, list["CorelDRAW 2021"]);
                Assert.False(list.ContainsKey("CorelDRAW 2022"));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree("CorelDRAW.Graphic.23", false);
                Registry.ClassesRoot.DeleteSubKeyTree("CorelDRAW.Graphic.24", false);
                // Deletes the GUID folder one level above Programs64, which removes the exe too.
                Directory.Delete(Path.GetDirectoryName(programDir), true);
            }
        }

        [Fact]
        public void PostJson_DeliversTheBodyAndReturnsTheReply()
        {
            string received = null;
            string reply = RunListener(200, body => received = body, url =>
                HttpRequestUtil.PostJson(url + "uninstall", "{\"reason\":\"慢\"}"));

            // The non-ASCII character checks that the body arrives intact when the server reads it
            // as UTF-8.
            Assert.Equal("{\"reason\":\"慢\"}", received);
            Assert.Equal("{\"code\":0}", reply);
        }

        [Fact]
        public void PostJson_ThrowsOnAnErrorStatus()
        {
            // The server answers 500, and PostJson is expected to raise WebException rather than
            // return the reply.
            Assert.Throws<WebException>(() =>
                RunListener(500, body => { }, url => HttpRequestUtil.PostJson(url + "uninstall", "{}")));
        }

        [Fact]
        public void ProcessUtil_FindsAndKillsAProcessByName()
        {
            // A random number from 100000 to 999999 makes it unlikely that any other process
            // shares the name.
            string name = "ccpt" + new Random().Next(100000, 999999);
            string exe = Path.Combine(Path.GetTempPath(), name);
            // The copy's file name becomes the process name; the argument "60" keeps it running
            // for a minute.
            File.Copy("/bin/sleep", exe, true);
            Process process = Process.Start(exe, "60");
            try
            {
                Assert.True(WindowsProcessUtil.IsProcessExists(name));

                WindowsProcessUtil.KillProcess(name);

                // Waits up to 5 seconds for the killed process to exit.
                Assert.True(process.WaitForExit(5000));
                Assert.False(WindowsProcessUtil.IsProcessExists(name));
            }
            finally
            {
                // Kills the process here if KillProcess did not end it, so no process outlives the
                // test.
                if (!process.HasExited) process.Kill();
                File.Delete(exe);
            }
        }

        /// <summary>
        /// Serves one request on 127.0.0.1 with the given status and {"code":0}, while the call runs
        /// against the listener's URL.
        /// </summary>
        private static string RunListener(int status, Action<string> onBody, Func<string, string> call)
        {
            // Binding to port 0 lets the OS choose a free port. The probe is then stopped so that
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string prefix = "http://127.0.0.1:" + port + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Serves exactly one request in the background: it reads the body as UTF-8, passes
                // it to onBody, then replies with the given status and {"code":0}.
                var served = listener.GetContextAsync().ContinueWith(t =>
                {
                    HttpListenerContext context = t.Result;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        onBody(reader.ReadToEnd());
                    byte[] bytes = Encoding.UTF8.GetBytes("{\"code\":0}");
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                });
                try
                {
                    return call(prefix);
                }
                finally
                {
                    // Waits up to 5 seconds so that onBody has run before the caller checks what
                    // was received, and before the listener is disposed.
                    served.Wait(5000);
                }
            }
        }
    }
}
