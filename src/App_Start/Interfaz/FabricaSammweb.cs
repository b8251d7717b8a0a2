/*
 * Every method builds a new concrete object and returns it as its interface, with no caching or
 * shared state. Each call gives the caller its own instance, and the choice of implementation for
 * each interface is made only here.
 */
using System.Web;
using Sammmvc.App_Code.Interfaz.Sammweb;
using Sammmvc.App_Code.Seguridad;
using Sammmvc.App_Code.Sincronizador;
using Sammmvc.App_Code.Maestros;

namespace Sammmvc.App_Start.Interfaz
{
    public class FabricaSammweb
    {
        public static VIEquipo f_obj_obtenerNegocioEquipo()
        {
            return new VEquipo();
        }

        public static VIServicio f_obj_obtenerNegocioServicio()
        {
            return new VServicio();
        }

        /// <summary>
        /// Returns the same VAutenticacion class that BaseWeb also creates directly for user,
        /// license and permission lookups.
        /// </summary>
        public static VIAutenticacion f_obj_obtenerNegocioAutenticacion()
        {
            return new VAutenticacion();
        }

        public static VISincronizador f_obj_obtenerNegocioSincronizador()
        {
            return new VSincronizador();
        }

        public static VIAtributos f_obj_obtenerNegocioAtributo()
        {
            return new VAtributos();
        }

        public static VIMaestros f_obj_obtenerNegocioMaestros()
        {
            return new VMaestros();
        }

        public static VIAnalisisFalla f_obj_obtenerAnalisisFalla()
        {
            return new VAnalisisFalla();
        }

        public static VIAsistenteCompras f_obj_obtenerAsistenteCompras()
        {
            return new VAsistenteCompras();
        }
    }
}
