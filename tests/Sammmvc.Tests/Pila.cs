/*
 * Starts the whole web stack once through run.sh on fixed local ports and a new database, and
 * hands the test classes a way to talk to it. Pila's constructor creates a temporary run folder,
 * points both run.sh and this process at the same database file, starts the script and polls the
 * login page until it answers. Navegador wraps one HttpClient with its own cookie container, so
 * each instance is a separate browser session, and offers GET, form POST, multipart and JSON posts
 * that block on their results. ColeccionPila binds Pila to the "pila" collection, so every class
 * in it shares one stack and, as xUnit does within a collection, runs one test at a time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Xunit;

namespace Sammmvc.Tests
{
    /// <summary>
    /// Starts run.sh (API stand-in, fastcgi-mono-server4, nginx) on its own ports and a fresh
    /// database, once for all the HTTP tests.
    /// </summary>
    public sealed class Pila : IDisposable
    {
        /// <summary>
        /// Site, API (18081) and FastCGI (19000) ports are fixed, so they must be free when the
        /// tests start.
        /// </summary>
        public const int Puerto = 18080;
        public readonly string Raiz;
        public readonly string Bd;
        public readonly string Sitio;
        private readonly Process t_prc;

        public Pila()
        {
            // Goes five folders up from the test output folder to the repository root, where
            // run.sh is found.
            Raiz = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));
            // A new folder per run keeps the database and the site files of earlier runs out of
            // the way.
            string l_str_run = Path.Combine(Path.GetTempPath(), "sammtest-" + Guid.NewGuid().ToString("N"));
            Bd = Path.Combine(l_str_run, "samm.db");
            Sitio = Path.Combine(l_str_run, "site");
            ProcessStartInfo l_psi = new ProcessStartInfo(Path.Combine(Raiz, "run.sh")) { UseShellExecute = false };
            l_psi.EnvironmentVariables["PORT"] = Puerto.ToString();
            l_psi.EnvironmentVariables["API_PORT"] = "18081";
            l_psi.EnvironmentVariables["FCGI_PORT"] = "19000";
            l_psi.EnvironmentVariables["RUN_DIR"] = l_str_run;
            l_psi.EnvironmentVariables["SAMM_BD"] = Bd;
            // SAMM_BD is set for this process as well as for run.sh, and before the first
            // BaseDatos call, so the tests' direct queries and the stack share one database file.
            Environment.SetEnvironmentVariable("SAMM_BD", Bd);
            Directory.CreateDirectory(l_str_run);
            samcore.BaseDatos.f_con_abrir().Dispose();
            t_prc = Process.Start(l_psi);
            // Tries up to 300 times, one second apart (about five minutes), and returns at the
            // first 200 from the login page; errors while the stack is still starting are ignored.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    using (HttpClient l_cli = new HttpClient())
                    {
                        if (l_cli.GetAsync(Url("Login/Ingresar")).Result.StatusCode == HttpStatusCode.OK) return;
                    }
                }
                catch (Exception) { }
                Thread.Sleep(1000);
            }
            throw new Exception("the stack did not start");
        }

        public string Url(string p_str_ruta)
        {
            return "http://127.0.0.1:" + Puerto + "/" + p_str_ruta;
        }

        /// <summary>A browser-like client with its own cookies, signed in when a user is given.</summary>
        public Navegador Navegador(string p_str_usuario = null, string p_str_clave = null)
        {
            Navegador l_nav = new Navegador(this);
            if (p_str_usuario != null) l_nav.Ingresar(p_str_usuario, p_str_clave);
            return l_nav;
        }

        public void Dispose()
        {
            // Sends SIGTERM to run.sh through the kill command, then waits up to ten seconds for
            // it to end.
            Process.Start("kill", "-TERM " + t_prc.Id).WaitForExit();
            t_prc.WaitForExit(10000);
        }
    }

    public sealed class Navegador
    {
        private readonly Pila t_pila;
        public readonly HttpClient Cliente;

        public Navegador(Pila p_pila)
        {
            t_pila = p_pila;
            // The cookie container keeps the session between calls, and following redirects lets
            // callers see the final URI after login.
            Cliente = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });
        }

        public HttpResponseMessage Ingresar(string p_str_usuario, string p_str_clave)
        {
            // Posts the login form with its field names txt_login and txt_pasword, both
            // URL-encoded.
            return Post("Login/Autenticacion", "txt_login=" + Uri.EscapeDataString(p_str_usuario) + "&txt_pasword=" + Uri.EscapeDataString(p_str_clave));
        }

        public string Get(string p_str_ruta)
        {
            // GetStringAsync throws on a non-success status, so any error page fails the test,
            // while Post returns the response whatever its status.
            return Cliente.GetStringAsync(t_pila.Url(p_str_ruta)).Result;
        }

        public HttpResponseMessage Post(string p_str_ruta, string p_str_formulario)
        {
            return Cliente.PostAsync(t_pila.Url(p_str_ruta), new StringContent(p_str_formulario, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
        }

        /// <summary>Posts a multipart form, fields first, then files (name, content).</summary>
        public string PostMultipart(string p_str_ruta, string[] p_arr_campos, params Tuple<string, byte[]>[] p_arr_archivos)
        {
            MultipartFormDataContent l_mfd = new MultipartFormDataContent();
            // Fields come as name/value pairs: even index is the name, the next one its value, so
            // the array needs an even length.
            for (int i = 0; i < p_arr_campos.Length; i += 2) l_mfd.Add(new StringContent(p_arr_campos[i + 1]), p_arr_campos[i]);
            // Files are sent as parts archivo0, archivo1 and so on, in the order given.
            for (int i = 0; i < p_arr_archivos.Length; i++) l_mfd.Add(new ByteArrayContent(p_arr_archivos[i].Item2), "archivo" + i, p_arr_archivos[i].Item1);
            return Cliente.PostAsync(t_pila.Url(p_str_ruta), l_mfd).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>Posts JSON the way the page script does: "=" + the encoded JSON.</summary>
        public string PostJson(string p_str_ruta, string p_str_json)
        {
            return Post(p_str_ruta, "=" + Uri.EscapeDataString(p_str_json)).Content.ReadAsStringAsync().Result;
        }
    }

    /// <summary>
    /// Binds Pila as a collection fixture: it is built before the first test of the "pila"
    /// collection and disposed after the last.
    /// </summary>
    [CollectionDefinition("pila")]
    public class ColeccionPila : ICollectionFixture<Pila>
    {
    }
}
