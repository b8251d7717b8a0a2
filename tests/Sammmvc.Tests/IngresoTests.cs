/*
 * Covers sign-in, sign-out and the pages reached right after them, plus the about page and two
 * helper endpoints. Login goes through Navegador.Ingresar, which follows redirects, so the final
 * request URI tells where the user ended up. Login/ValidarSesion answers "True" or "False" and is
 * used to check whether the session cookie is still valid. One test adds a profile and a user
 * straight into the database that it then signs in with.
 */
using System.Net.Http;
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class IngresoTests
    {
        private readonly Pila t_pila;

        public IngresoTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        [Fact]
        public void Raiz_muestra_el_formulario_de_ingreso()
        {
            string l_str_html = t_pila.Navegador().Get("");
            Assert.Contains("name=\"txt_login\"", l_str_html);
            Assert.Contains("action=\"/Login/Autenticacion\"", l_str_html);
        }

        [Fact]
        public void Ingreso_lleva_a_mis_solicitudes_con_el_menu_del_usuario_y_salir_cierra_la_sesion()
        {
            Navegador l_nav = t_pila.Navegador();
            HttpResponseMessage l_res = l_nav.Ingresar("cliente", "Cliente123");
            // Redirects are followed, so RequestMessage is the last request made; a good login
            // ends on /MisSolicitudes/Index.
            Assert.EndsWith("/MisSolicitudes/Index", l_res.RequestMessage.RequestUri.AbsolutePath);
            string l_str_html = l_res.Content.ReadAsStringAsync().Result;
            Assert.Contains("Carlos Cliente", l_str_html);
            Assert.Contains("href=\"/MisSolicitudes/Index\"", l_str_html);
            // The client profile's menu must not show the Maestros option, which only the admin
            // test below expects.
            Assert.DoesNotContain("Maestros", l_str_html);
            Assert.Equal("True", l_nav.Get("Login/ValidarSesion"));

            string l_str_ingreso = l_nav.Get("Login/salir");
            // Signing out answers with a page that points at the logout path, after which the
            // session no longer validates.
            Assert.Contains("/forms/Publica/Logout.aspx", l_str_ingreso);
            Assert.Equal("False", l_nav.Get("Login/ValidarSesion"));
        }

        [Fact]
        public void Superadministrador_ve_las_opciones_de_configuracion()
        {
            string l_str_html = t_pila.Navegador("admin", "Admin123").Get("MisSolicitudes/Index");
            Assert.Contains("Maestros", l_str_html);
            Assert.Contains("href=\"/Maestros/Index\"", l_str_html);
        }

        [Fact]
        public void Opcion_con_una_sola_subopcion_la_muestra()
        {
            // Adds profile 3 with functions 1, 3 and 4 and a user on it; the password is stored as
            // f_str_huella of the clear text, passed as @p0, so the normal login can check it. The
            // rows stay in the shared database for later tests.
            BaseDatos.f_int_ejecutar("insert into seg_perfil values (3, 'Configurador')");
            BaseDatos.f_int_ejecutar("insert into seg_perfil_funcionalidad values (3, 1), (3, 3), (3, 4)");
            BaseDatos.f_int_ejecutar("insert into seg_usuario (usuario, nombre, correo, clave, id_perfil, id_tercero, cambiarClave, fechaUltimoCambioClave_fh) values ('configurador', 'Usuario Configurador', 'conf@samm.test', @p0, 3, 0, 0, date('now'))", BaseDatos.f_str_huella("Config123"));
            Assert.Contains("href=\"/Maestros/Index\"", t_pila.Navegador("configurador", "Config123").Get("MisSolicitudes/Index"));
        }

        [Theory]
        [InlineData("cliente", "equivocada")]
        [InlineData("nadie", "Cliente123")]
        public void Credenciales_invalidas_vuelven_al_ingreso_con_el_mensaje_del_api(string p_str_usuario, string p_str_clave)
        {
            Navegador l_nav = t_pila.Navegador();
            HttpResponseMessage l_res = l_nav.Ingresar(p_str_usuario, p_str_clave);
            // Both a wrong password and an unknown user end back on "/" with the same message and
            // no session.
            Assert.Equal("/", l_res.RequestMessage.RequestUri.AbsolutePath);
            Assert.Contains("Usuario o clave incorrectos", l_res.Content.ReadAsStringAsync().Result);
            Assert.Equal("False", l_nav.Get("Login/ValidarSesion"));
        }

        [Fact]
        public void Acerca_muestra_las_versiones_de_las_librerias_del_api_y_de_la_aplicacion()
        {
            string l_str_html = t_pila.Navegador("cliente", "Cliente123").Get("Login/Acerca");
            // The about page lists one bold entry for each of these keys, and names sqlite as the
            // database.
            foreach (string l_str_clave in new[] { "capadatos", "samcore", "api", "mvc", "sammapi", "bd" })
            {
                Assert.Contains("<b>" + l_str_clave + "</b>", l_str_html);
            }
            Assert.Contains("sqlite", l_str_html);
        }

        [Fact]
        public void Encriptar_y_obtenerUrl_responden_con_la_sesion_abierta()
        {
            Navegador l_nav = t_pila.Navegador("cliente", "Cliente123");
            string l_str_cifrado = l_nav.Get("Login/Encriptar?p_str_texto=hola");
            // The text encrypted by the site must decrypt with the same samcore cryptography and
            // an empty second argument back to "hola".
            Assert.Equal("hola", samcore.FabricaCriptografia.f_obj_obtenerCriptografia().f_str_decriptar(l_str_cifrado, ""));
            Assert.Equal(t_pila.Url("Login/Ingresar").Replace("Login/Ingresar", ""), l_nav.Get("Login/obtenerUrl?p_str_controlador=Login&p_str_accion=Ingresar"));
        }
    }
}
