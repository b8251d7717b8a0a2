/*
 * Covers account recovery and login over HTTP. A password reset mails a temporary key, and logging
 * in with that key forces a password change. An expired password forces the same change. A token
 * built by the older site opens a session only when it is intact and carries the right password.
 * The mail helper reads the key from mail files the server writes, so the reset post must come
 * before it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using samcore;
using Xunit;

namespace Sammmvc.Tests
{
    [Collection("pila")]
    public class CuentaTests
    {
        private readonly Pila t_pila;

        public CuentaTests(Pila p_pila)
        {
            t_pila = p_pila;
        }

        /// <summary>
        /// Picks the newest .eml file whose text contains the address and returns the word between
        /// "es: " and " ."; First throws if no mail names the address.
        /// </summary>
        private static string fp_str_claveEnCorreo(string p_str_correo)
        {
            FileInfo l_fli = new DirectoryInfo("/tmp/samm-correo").GetFiles("*.eml").OrderByDescending(f => f.LastWriteTimeUtc)
                .First(f => File.ReadAllText(f.FullName).Contains(p_str_correo));
            return Regex.Match(File.ReadAllText(l_fli.FullName), @"es: (\S+) \.").Groups[1].Value;
        }

        [Fact]
        public void Recuperar_cambiar_y_volver_a_ingresar_con_la_clave_nueva()
        {
            Navegador l_nav = t_pila.Navegador();
            Assert.Contains("name=\"txt_correo\"", l_nav.Get("Login/RecuperarCuenta"));
            string l_str_error = l_nav.Post("Login/RecuperarClave", "txt_usuario=tecnico&txt_correo=otro@cliente.test").Content.ReadAsStringAsync().Result;
            Assert.StartsWith("\"error|", l_str_error);
            // A reset with the wrong mail address must leave the stored hash equal to the hash of
            // the original password.
            Assert.Equal(BaseDatos.f_str_huella("Tecnico123"), BaseDatos.f_obj_escalar("select clave from seg_usuario where usuario='tecnico'"));

            string l_str_ok = l_nav.Post("Login/RecuperarClave", "txt_usuario=tecnico&txt_correo=tatiana@cliente.test").Content.ReadAsStringAsync().Result;
            Assert.StartsWith("\"ok|", l_str_ok);
            string l_str_temporal = fp_str_claveEnCorreo("tatiana@cliente.test");

            Navegador l_nav2 = t_pila.Navegador("tecnico", l_str_temporal);
            // "true" means the session still has a pending password change; it turns to "false"
            // once the change below is accepted.
            Assert.Equal("true", l_nav2.Post("Login/ClaveActualizada", "").Content.ReadAsStringAsync().Result);
            Assert.Contains("s_validarCambioClave", l_nav2.Get("MisSolicitudes/Index"));
            Assert.Contains("name=\"txt_contrasena2\"", l_nav2.Get("Login/ActualizacionClave"));

            // The change is rejected for a wrong current password, then for a confirmation that
            // differs, and accepted only when both are right.
            Assert.StartsWith("\"error|", l_nav2.Post("Login/ActualizarClave", "txt_claveActual=mala&txt_contrasena=Otra456&txt_contrasena2=Otra456").Content.ReadAsStringAsync().Result);
            Assert.StartsWith("\"error|", l_nav2.Post("Login/ActualizarClave", "txt_claveActual=" + l_str_temporal + "&txt_contrasena=Otra456&txt_contrasena2=Otra457").Content.ReadAsStringAsync().Result);
            Assert.StartsWith("\"ok", l_nav2.Post("Login/ActualizarClave", "txt_claveActual=" + l_str_temporal + "&txt_contrasena=Otra456&txt_contrasena2=Otra456").Content.ReadAsStringAsync().Result);
            Assert.Equal("false", l_nav2.Post("Login/ClaveActualizada", "").Content.ReadAsStringAsync().Result);
            // Once the change is done, the indicators page opens normally.
            Assert.Contains("Solicitudes por mes", l_nav2.Get("Reporte/CargarIndicadores"));

            // Fresh sessions confirm that the new password works and the temporary one no longer
            // does.
            Assert.Equal("True", t_pila.Navegador("tecnico", "Otra456").Get("Login/ValidarSesion"));
            Assert.Equal("False", t_pila.Navegador("tecnico", l_str_temporal).Get("Login/ValidarSesion"));
        }

        [Fact]
        public void Clave_vencida_obliga_a_cambiarla_al_ingresar()
        {
            // cambiarClave is 0, so only the last change, set 91 days back with SQLite's date
            // function, can force the password change.
            BaseDatos.f_int_ejecutar("insert into seg_usuario (usuario, nombre, correo, clave, id_perfil, id_tercero, cambiarClave, fechaUltimoCambioClave_fh) values ('vencido', 'Usuario Vencido', 'v@cliente.test', @p0, 2, 1, 0, date('now', '-91 days'))", BaseDatos.f_str_huella("Vencido1"));
            Navegador l_nav = t_pila.Navegador("vencido", "Vencido1");
            Assert.Equal("True", l_nav.Get("Login/ValidarSesion"));
            Assert.Equal("true", l_nav.Post("Login/ClaveActualizada", "").Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Token_del_sitio_anterior_abre_sesion_en_otro_navegador_y_uno_danado_no()
        {
            string l_str_pagina = t_pila.Navegador().Ingresar("cliente", "Cliente123").Content.ReadAsStringAsync().Result;
            // The page after login carries a LoginToken.aspx link; its aut parameter is the token
            // that other browsers replay.
            string l_str_aut = Regex.Match(l_str_pagina, @"LoginToken\.aspx\?aut=([^']*)'").Groups[1].Value;
            Assert.Contains("tkn=", l_str_aut);

            Navegador l_nav = t_pila.Navegador();
            l_nav.Cliente.GetAsync(t_pila.Url("Login/AutenticacionXToken?aut=" + Uri.EscapeDataString(l_str_aut))).Wait();
            Assert.Equal("True", l_nav.Get("Login/ValidarSesion"));
            Assert.Contains("Carlos Cliente", l_nav.Get("MisSolicitudes/Index"));
            Assert.Contains("Solicitudes por mes", l_nav.Get("Reporte/CargarIndicadores"));

            Navegador l_nav2 = t_pila.Navegador();
            // Replacing the first four characters with "AB" damages the token, and the damaged
            // token must not open a session.
            l_nav2.Cliente.GetAsync(t_pila.Url("Login/AutenticacionXToken?aut=" + Uri.EscapeDataString("AB" + l_str_aut.Substring(4)))).Wait();
            Assert.Equal("False", l_nav2.Get("Login/ValidarSesion"));

            // A well-formed token built with a password that is not the user's must also be
            // refused.
            string l_str_claveMala = FabricaCriptografia.f_obj_obtenerCriptografia().f_str_encriptarAutenticacion("cliente", "Otra999", "x", "");
            Navegador l_nav3 = t_pila.Navegador();
            l_nav3.Cliente.GetAsync(t_pila.Url("Login/AutenticacionXToken?aut=" + Uri.EscapeDataString(l_str_claveMala))).Wait();
            Assert.Equal("False", l_nav3.Get("Login/ValidarSesion"));
        }
    }
}
