using System.Data;

namespace Sammmvc.App_Code.Seguridad
{
    /// <summary>
    /// Contract for login, credential management, session tokens and the menu for the authenticated
    /// user.
    /// </summary>
    public interface VIAutenticacion
    {
        /// <summary>
        /// Método que permite iniciar sesión en el sistema y obtener el usuario autenticado
        /// </summary>
        /// <param name="p_str_usuario"></param>
        /// <param name="p_str_clave"></param>
        /// <returns></returns>
        samcore.est_VariablesAutenticacion f_str_iniciarSesion(string p_str_usuario, string p_str_clave);


        /// <summary>
        /// Metodo para encriptar los datos de la autenticacion
        /// </summary>
        /// <param name="p_str_usuario"></param>
        /// <param name="p_str_clave"></param>
        /// <param name="p_str_token"></param>
        /// <returns></returns>
        string f_str_encriptarAutenticacion(string p_str_usuario, string p_str_clave, string p_str_token);

        /// <summary>
        /// Método que permite recuperar la clave del usuario
        /// </summary>
        /// <param name="p_str_usuario"></param>
        /// <param name="p_str_correo"></param>
        /// <returns></returns>
        string f_str_recuperarClave(string p_str_usuario, string p_str_correo);

        /// <summary>
        /// Metodo que me retorna el codigo de la empresa autenticada
        /// </summary>
        /// <returns></returns>
        int f_int_clienteAutenticado();


        /// <summary>
        /// Metodo que me indica si el usuario de la autenticacion actual es superadministrador
        /// </summary>
        /// <returns></returns>
        bool f_bol_esSuperadministrador();

        /// <summary>
        /// Metodo que me permitiria crear una sesion para el usuario actual
        /// </summary>
        /// <param name="p_str_cadenaAutenticacion"></param>
        void s_AutenticacionXtoken(string p_str_cadenaAutenticacion);

        /// <summary>
        /// Changes the password; the two new-password arguments are meant to match.
        /// </summary>
        string f_str_cambiarClave(string p_str_claveAntigua, string p_str_claveNueva, string p_str_claveNueva2);

        /// <summary>
        /// Metodo para encriptar cualquier texto
        /// </summary>
        /// <param name="p_str_texto"></param>
        /// <returns></returns>
        string f_str_encriptar(string p_str_texto);

        /// <summary>
        /// Metodo que me retorna el menu disponible
        /// </summary>
        /// <returns></returns>
        DataTable f_dtt_obtenerConfiguracionMenu();
    }
}
