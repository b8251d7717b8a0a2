// Funciones de las paginas de SAMM y del HTML que generan los controles (JavaScript plano).

// Envia una peticion; p_fn_respuesta recibe el texto de la respuesta.
function s_peticion(p_str_metodo, p_str_url, p_obj_cuerpo, p_str_tipo, p_fn_respuesta) {
    var l_xhr = new XMLHttpRequest();
    l_xhr.open(p_str_metodo, p_str_url, true);
    if (p_str_tipo) { l_xhr.setRequestHeader('Content-Type', p_str_tipo); }
    l_xhr.onload = function () { if (p_fn_respuesta) { p_fn_respuesta(l_xhr.responseText, l_xhr.status); } };
    l_xhr.onerror = function () { if (p_fn_respuesta) { p_fn_respuesta('', 0); } };
    l_xhr.send(p_obj_cuerpo);
}

// Publica un objeto JSON como el primer valor del formulario (campo sin nombre), que es lo que
// leen los controladores en Request.Params[0].
function s_postJson(p_str_url, p_obj_json, p_fn_respuesta) {
    s_peticion('POST', p_str_url, '=' + encodeURIComponent(JSON.stringify(p_obj_json)), 'application/x-www-form-urlencoded', p_fn_respuesta);
}

// Publica los campos de un formulario y muestra la respuesta en lbl_respuesta.
function s_enviarFormulario(p_str_url, p_frm) {
    var l_arr = [];
    for (var i = 0; i < p_frm.elements.length; i++) {
        var l_elm = p_frm.elements[i];
        if (l_elm.name) { l_arr.push(encodeURIComponent(l_elm.name) + '=' + encodeURIComponent(l_elm.value)); }
    }
    s_peticion('POST', p_str_url, l_arr.join('&'), 'application/x-www-form-urlencoded', function (p_str_texto) {
        document.getElementById('lbl_respuesta').textContent = JSON.parse(p_str_texto);
    });
}

// Carga el resultado de una URL dentro de un elemento y ejecuta sus scripts; una respuesta de
// error deja el elemento vacio.
function s_cargarEn(p_str_id, p_str_url, p_fn_listo) {
    s_peticion('GET', p_str_url, null, null, function (p_str_html, p_int_estado) {
        var l_elm = document.getElementById(p_str_id);
        l_elm.innerHTML = p_int_estado === 200 ? p_str_html : '';
        var l_arr_scripts = l_elm.getElementsByTagName('script');
        for (var i = 0; i < l_arr_scripts.length; i++) { eval(l_arr_scripts[i].text); }
        if (p_fn_listo) { p_fn_listo(); }
    });
}

// Muestra el contenido de una URL en el contenedor emergente del layout.
function s_cargarContenido(p_str_url, p_fn_listo) {
    document.getElementById('div_ventanaEmergente').style.display = 'block';
    document.getElementById('div_contenidoEmergente').innerHTML = '';
    s_cargarEn('div_contenidoEmergente', p_str_url, p_fn_listo);
}

// Vuelve a cargar la lista de mis solicitudes si esta en la pagina.
function s_recargarMisSolicitudes() {
    if (document.getElementById('div_misSolicitudes')) {
        s_cargarEn('div_misSolicitudes', '/MisSolicitudes/ObtenerMisSolicitudes');
    }
}

function s_cerrarVentanaEmergente() {
    document.getElementById('div_ventanaEmergente').style.display = 'none';
}

// Abre una pagina del sitio anterior en otra ventana.
function s_abrirVentanaEmergente(p_str_url) {
    window.open(p_str_url, '_blank');
}

// El usuario que debe cambiar su clave va a la pagina de cambio de clave.
function s_validarCambioClave() {
    s_peticion('POST', '/Login/ClaveActualizada', '', 'application/x-www-form-urlencoded', function (p_str_texto) {
        if (p_str_texto === 'true') { location.href = '/Login/ActualizacionClave'; }
    });
}

// Busquedas: input.autocomplete "txt_<id>", oculto "<id>" con el valor y "<id>_coleccion" con
// "texto:valor,texto:valor".
function fp_arr_coleccion(p_str_id) {
    var l_hdd = document.getElementById(p_str_id + '_coleccion');
    var l_arr = [];
    if (!l_hdd || !l_hdd.value) { return l_arr; }
    var l_arr_pares = l_hdd.value.split(',');
    for (var i = 0; i < l_arr_pares.length; i++) {
        var l_int = l_arr_pares[i].lastIndexOf(':');
        l_arr.push({ texto: l_arr_pares[i].substring(0, l_int), valor: l_arr_pares[i].substring(l_int + 1) });
    }
    return l_arr;
}

document.addEventListener('focusin', function (p_evt) {
    var l_txt = p_evt.target;
    if (!l_txt.classList || !l_txt.classList.contains('autocomplete')) { return; }
    var l_str_id = l_txt.id.substring(4);
    var l_dtl_anterior = document.getElementById('dtl_' + l_str_id);
    if (l_dtl_anterior) { l_dtl_anterior.parentNode.removeChild(l_dtl_anterior); }
    var l_dtl = document.createElement('datalist');
    l_dtl.id = 'dtl_' + l_str_id;
    var l_arr = fp_arr_coleccion(l_str_id);
    for (var i = 0; i < l_arr.length; i++) {
        var l_opt = document.createElement('option');
        l_opt.value = l_arr[i].texto;
        l_dtl.appendChild(l_opt);
    }
    l_txt.parentNode.appendChild(l_dtl);
    l_txt.setAttribute('list', l_dtl.id);
});

document.addEventListener('change', function (p_evt) {
    var l_txt = p_evt.target;
    if (!l_txt.classList || !l_txt.classList.contains('autocomplete') || l_txt.getAttribute('data-ultimo') === l_txt.value) { return; }
    l_txt.setAttribute('data-ultimo', l_txt.value);
    var l_str_id = l_txt.id.substring(4);
    var l_arr = fp_arr_coleccion(l_str_id);
    var l_str_valor = '';
    var l_bol_encontrado = false;
    for (var i = 0; i < l_arr.length; i++) {
        if (l_arr[i].texto === l_txt.value) { l_str_valor = l_arr[i].valor; l_bol_encontrado = true; }
    }
    document.getElementById(l_str_id).value = l_str_valor;
    if (l_bol_encontrado) { s_seleccionarValor(l_str_id, l_str_valor, l_txt); }
});

// Lo que sigue a elegir un valor en una busqueda.
function s_seleccionarValor(p_str_id, p_str_valor, p_txt) {
    if (p_str_id.indexOf('bus_estado_') === 0) {
        s_cargarContenido('/MisSolicitudes/CargarCambioEstado?p_str_idEstado=' + p_str_valor + '&p_str_idDocumento=' + p_str_id.substring(11));
    } else if (/_grupo$/.test(p_str_id)) {
        s_agruparGrilla(p_str_id.substring(0, p_str_id.length - 6), p_str_valor);
    } else if (p_str_id === 'id_subtipoDocumento') {
        s_cargarEn('div_atributos', '/Samm/ObtenerAtributosXSubtipo?p_str_idSubtipo=' + p_str_valor);
        s_peticion('GET', '/Samm/ObtenerDatosSolicitanteAutenticado?p_str_subitpo=' + p_str_valor, null, null, function (p_str_datos) {
            if (!p_str_datos) { return; }
            var l_job = JSON.parse(p_str_datos);
            for (var l_str_campo in l_job) {
                if (document.getElementById(l_str_campo)) { document.getElementById(l_str_campo).value = l_job[l_str_campo]; }
            }
        });
    } else if (p_str_id === 'bus_indicador') {
        s_postJson('/Reporte/FiltrosIndicadores', { p_str_indicador: p_str_valor }, function (p_str_html) {
            document.getElementById('divIndicadorFiltro').innerHTML = p_str_html;
            document.getElementById('divIndicadorResultado').innerHTML = '';
        });
    } else if (p_str_id === 'bus_catalogoFalla') {
        s_cargarAnalisisFalla(p_str_valor);
    } else if (p_str_id === 'bus_correo') {
        document.getElementById('correo').value = p_str_valor;
    } else if (p_str_id === 'id_prioridad') {
        s_peticion('GET', '/Samm/ObtenerFechaLimite?p_str_idPrioridad=' + p_str_valor + '&p_str_fecha=', null, null, function (p_str_fecha) {
            if (document.getElementById('fechaLimite')) { document.getElementById('fechaLimite').value = p_str_fecha; }
        });
    } else if (p_txt.classList.contains('atributos')) {
        var l_hdd_documento = document.getElementById('id');
        s_cargarEn('div_' + p_str_id, '/Samm/ObtenerControlesDependientes?p_str_idOpcionPadre=' + p_str_valor + '&p_str_documento=' + (l_hdd_documento ? l_hdd_documento.value : ''));
    }
}

// Menus desplegables: un a.dropdown-trigger muestra u oculta la lista de su data-target.
document.addEventListener('click', function (p_evt) {
    var l_a = p_evt.target.closest('a.dropdown-trigger');
    if (!l_a) { return; }
    var l_ul = document.getElementById(l_a.getAttribute('data-target'));
    l_ul.style.display = l_ul.style.display === 'block' ? '' : 'block';
});

// Valor por defecto elegido en el menu de un campo: busqueda (oculto + texto) o caja de texto.
function s_asignarValorDefecto(p_str_idControl, p_str_id, p_str_texto) {
    var l_elm = document.getElementById(p_str_idControl);
    var l_txt = document.getElementById('txt_' + p_str_idControl);
    if (l_txt) {
        l_elm.value = p_str_id;
        l_txt.value = p_str_texto;
    } else {
        l_elm.value = p_str_texto;
    }
}

// Valores de los campos de un contenedor: id del campo como clave; los atributos (atr_N) van en
// "atributos" como {id, valor}.
function fp_job_recogerCampos(p_str_idContenedor) {
    var l_job = { atributos: [] };
    var l_arr = document.getElementById(p_str_idContenedor).querySelectorAll('input, textarea, select');
    for (var i = 0; i < l_arr.length; i++) {
        var l_elm = l_arr[i];
        if (!l_elm.id || l_elm.type === 'file' || l_elm.type === 'radio' || /_coleccion$/.test(l_elm.id) || (l_elm.classList.contains('autocomplete') && l_elm.id.indexOf('txt_') === 0)) { continue; }
        var l_str_valor = l_elm.value;
        if (l_elm.type === 'checkbox') { l_str_valor = l_elm.checked ? '1' : '0'; }
        if (l_elm.multiple) {
            l_str_valor = [];
            for (var j = 0; j < l_elm.options.length; j++) { if (l_elm.options[j].selected) { l_str_valor.push(l_elm.options[j].value); } }
            l_str_valor = l_str_valor.join(',');
        }
        if (l_elm.id.indexOf('atr_') === 0) { l_job.atributos.push({ id: l_elm.id, valor: l_str_valor }); } else { l_job[l_elm.id] = l_str_valor; }
    }
    return l_job;
}

// Guarda los atributos del documento abierto en Asignacion o InfoAdicional.
function s_guardarAtributos() {
    var l_job = fp_job_recogerCampos('frm_atributos');
    s_postJson('/Atributos/RegistrarAtributosDocumento', { id: l_job.id, atributos: l_job.atributos }, function (p_str_texto) {
        document.getElementById('lbl_respuestaAtributos').textContent = JSON.parse(p_str_texto);
    });
}

// Un documento nuevo con el subtipo ya elegido carga sus atributos y el solicitante.
function s_iniciarFormularioDocumento() {
    var l_hdd_subtipo = document.getElementById('id_subtipoDocumento');
    if (l_hdd_subtipo && l_hdd_subtipo.value && document.getElementById('id').value === '0') {
        s_seleccionarValor('id_subtipoDocumento', l_hdd_subtipo.value, document.getElementById('txt_id_subtipoDocumento'));
    }
}

// Guarda una solicitud u orden de trabajo y muestra la respuesta.
function s_guardarDocumento(p_str_url, p_str_idContenedor) {
    s_postJson(p_str_url, fp_job_recogerCampos(p_str_idContenedor), function (p_str_texto) {
        var l_str_respuesta = JSON.parse(p_str_texto);
        document.getElementById('lbl_respuestaDocumento').textContent = l_str_respuesta;
        if (l_str_respuesta.indexOf('ok|') === 0) { s_recargarMisSolicitudes(); }
    });
}

// Vuelve a cargar una grilla agrupada por una columna; el contenedor con data-url la sirve.
function s_agruparGrilla(p_str_idGrilla, p_str_campo) {
    var l_elm = document.getElementById(p_str_idGrilla);
    while (l_elm && !(l_elm.getAttribute && l_elm.getAttribute('data-url'))) { l_elm = l_elm.parentNode; }
    if (!l_elm) { return; }
    if (!l_elm.id) { l_elm.id = 'div_grilla_' + p_str_idGrilla; }
    s_cargarEn(l_elm.id, l_elm.getAttribute('data-url') + '&p_str_grupo=' + encodeURIComponent(p_str_campo));
}

// Pagina de equipos: busqueda y secciones del equipo elegido.
function s_buscarEquipo() {
    s_cargarEn('div_resultadoEquipos', '/Samm/BuscarEquipo?palabraClave=' + encodeURIComponent(document.getElementById('txt_palabraClave').value)
        + '&porComponente=' + document.getElementById('sel_porComponente').value);
}

function s_abrirEquipo(p_str_id) {
    document.getElementById('div_equipo').style.display = 'block';
    s_cargarEn('div_cabeceraEquipo', '/Samm/CabeceraEquipo/' + p_str_id);
    s_cargarEn('div_infoBasica', '/Samm/InfoBasica/' + p_str_id);
    s_cargarEn('div_infoAdicional', '/Samm/InfoAdicional/' + p_str_id);
    s_cargarEn('div_planMantenimiento', '/Samm/PlanMantenimiento/' + p_str_id);
    s_cargarEn('div_solicitudesEquipo', '/Samm/Solicitudes/' + p_str_id);
    s_cargarEn('div_otsEquipo', '/Samm/OTS/' + p_str_id);
}

// Analisis de falla del catalogo elegido.
var t_str_catalogoFalla = '';
function s_cargarAnalisisFalla(p_str_idCatalogo) {
    t_str_catalogoFalla = p_str_idCatalogo;
    s_cargarEn('div_contenedorAnalisisFalla', '/AnalisisFalla/Index?p_str_idCatalogoEquipo=' + p_str_idCatalogo);
}

function fp_s_respuestaFalla(p_str_texto) {
    var l_str_respuesta = JSON.parse(p_str_texto);
    if (l_str_respuesta.indexOf('ok|') === 0) {
        s_cargarAnalisisFalla(t_str_catalogoFalla);
    } else {
        document.getElementById('lbl_respuestaFalla').textContent = l_str_respuesta;
    }
}

function s_crearFalla(p_str_idCatalogo) {
    s_postJson('/AnalisisFalla/CrearFalla', { falla: document.getElementById('txt_nuevaFalla').value, id_catalogoEquipo: p_str_idCatalogo }, fp_s_respuestaFalla);
}

// Crea (id "n" + falla) o actualiza el analisis con sus cajas causa_, efecto_ y solucion_.
function s_guardarAnalisisFalla(p_str_id, p_str_idFalla) {
    var l_job = {
        id_falla: p_str_idFalla,
        causa: document.getElementById('causa_' + p_str_id).value,
        efecto: document.getElementById('efecto_' + p_str_id).value,
        solucion: document.getElementById('solucion_' + p_str_id).value
    };
    if (p_str_id.charAt(0) === 'n') {
        s_postJson('/AnalisisFalla/CrearAnalisisFalla', l_job, fp_s_respuestaFalla);
    } else {
        l_job.id = p_str_id;
        s_postJson('/AnalisisFalla/ActualizarAnalisisFalla', l_job, fp_s_respuestaFalla);
    }
}

function s_eliminarAnalisisFalla(p_str_id) {
    s_peticion('POST', '/AnalisisFalla/EliminarAnalisisFalla', 'p_str_idAnalisisFalla=' + p_str_id, 'application/x-www-form-urlencoded', fp_s_respuestaFalla);
}

// Maestros: edicion, guardado y borrado de registros de la tabla abierta (hddTablaMaestro).
function s_recargarMaestro() {
    s_agruparGrilla('grd_maestros', '');
}

function s_editarMaestro(p_str_id) {
    s_cargarEn('div_edicionMaestro', '/Maestros/CargarEdicionMaestros?tabla=' + document.getElementById('hddTablaMaestro').value + '&id=' + p_str_id);
}

function s_guardarMaestro(p_str_tabla) {
    var l_job = fp_job_recogerCampos('frm_maestro');
    delete l_job.atributos;
    l_job.a_str_tabla = p_str_tabla;
    s_peticion('POST', '/Maestros/CrearMaestro', 'p_str_json=' + encodeURIComponent(JSON.stringify(l_job)), 'application/x-www-form-urlencoded', function (p_str_texto) {
        var l_job_respuesta = JSON.parse(JSON.parse(p_str_texto));
        document.getElementById('lbl_respuestaMaestro').textContent = l_job_respuesta.mensaje;
        if (l_job_respuesta.codigo === 1) { s_recargarMaestro(); }
    });
}

function s_eliminarMaestro(p_str_id, p_str_tabla) {
    s_peticion('POST', '/Maestros/EliminarMaestro', 'p_str_tabla=' + encodeURIComponent(p_str_tabla) + '&p_str_id=' + encodeURIComponent(p_str_id), 'application/x-www-form-urlencoded', function () {
        s_recargarMaestro();
    });
}

// Integracion: sistemas, puntos, campos y estados.
var t_str_sistemaIntegracion = '';
function s_cargarPuntos(p_str_idSistema) {
    t_str_sistemaIntegracion = p_str_idSistema;
    s_cargarEn('div_puntosIntegracion', '/Sincronizador/PuntoIntegracion?p_str_idSistema=' + p_str_idSistema);
}

// Llena el formulario con los valores separados por | en el orden de los campos dados.
function s_llenarFormulario(p_arr_campos, p_str_valores) {
    var l_arr_valores = p_str_valores.split('|');
    for (var i = 0; i < p_arr_campos.length; i++) {
        var l_elm = document.getElementById(p_arr_campos[i]);
        if (!l_elm) { continue; }
        l_elm.value = l_arr_valores[i];
        var l_txt = document.getElementById('txt_' + p_arr_campos[i]);
        if (l_txt) {
            var l_arr = fp_arr_coleccion(p_arr_campos[i]);
            for (var j = 0; j < l_arr.length; j++) { if (l_arr[j].valor === l_arr_valores[i]) { l_txt.value = l_arr[j].texto; } }
        }
    }
}

function s_cargarGestionSistema(p_str_id) {
    s_cargarEn('div_gestionSincronizador', '/Sincronizador/GestionSistema', function () {
        if (p_str_id == 0) { return; }
        s_peticion('POST', '/Sincronizador/ObtenerDetallesistema', 'p_str_idSistema=' + p_str_id, 'application/x-www-form-urlencoded', function (p_str_texto) {
            var l_job = JSON.parse(JSON.parse(p_str_texto));
            for (var l_str_campo in l_job) { if (document.getElementById(l_str_campo)) { document.getElementById(l_str_campo).value = l_job[l_str_campo]; } }
        });
    });
}

function s_cargarGestionPunto(p_str_valores) {
    s_cargarEn('div_gestionSincronizador', '/Sincronizador/GestionPunto?p_str_idSistema=' + t_str_sistemaIntegracion, function () {
        s_llenarFormulario(['id', 'id_sistemaIntegrar'], '0|' + t_str_sistemaIntegracion);
        if (p_str_valores) { s_llenarFormulario(['id', 'puntoIntegracion', 'tabla', 'metodo', 'id_sistemaIntegrar'], p_str_valores); }
    });
}

function s_cargarGestionCampo(p_bol_nuevo, p_str_idPunto, p_str_valores) {
    s_cargarEn('div_gestionSincronizador', '/Sincronizador/GestionCampo?p_str_idPunto=' + p_str_idPunto, function () {
        s_llenarFormulario(['id', 'id_puntoIntegracion'], '0|' + p_str_idPunto);
        if (!p_bol_nuevo) {
            s_llenarFormulario(['id', 'campoIntegracion', 'campoIntegracion_codigo', 'campoLocal', 'tablaAuxiliar', 'campoEnlace', 'valorXDefecto', 'tipoDato', 'longitud', 'esLlave', 'orden', 'id_puntoIntegracion'], p_str_valores);
        }
    });
}

function s_cargarGestionEstado(p_bol_nuevo, p_str_idPunto, p_str_valores) {
    s_cargarEn('div_gestionSincronizador', '/Sincronizador/GestionEstado?p_str_idPunto=' + p_str_idPunto, function () {
        s_llenarFormulario(['id', 'id_puntoIntegracion'], '0|' + p_str_idPunto);
        if (!p_bol_nuevo) { s_llenarFormulario(['id', 'puntoIntegracion_estadoTipoDocumento', 'id_puntoIntegracion', 'id_estadoTipoDocumento'], p_str_valores); }
    });
}

function fp_s_respuestaSincronizador(p_str_tipo, p_str_texto) {
    var l_str_respuesta = JSON.parse(p_str_texto);
    if (l_str_respuesta.indexOf('ok|') !== 0) {
        alert(l_str_respuesta);
    } else if (p_str_tipo === 'Sistema') {
        location.reload();
    } else {
        document.getElementById('div_gestionSincronizador').innerHTML = '';
        s_cargarPuntos(t_str_sistemaIntegracion);
    }
}

function s_guardarSincronizador(p_str_tipo) {
    var l_job = fp_job_recogerCampos('frm_sincronizador');
    delete l_job.atributos;
    s_postJson('/Sincronizador/Guardar' + p_str_tipo, l_job, function (p_str_texto) { fp_s_respuestaSincronizador(p_str_tipo, p_str_texto); });
}

function s_eliminarSincronizador(p_str_tipo, p_str_parametro, p_str_id) {
    s_peticion('POST', '/Sincronizador/Eliminar' + p_str_tipo, p_str_parametro + '=' + p_str_id, 'application/x-www-form-urlencoded', function (p_str_texto) { fp_s_respuestaSincronizador(p_str_tipo, p_str_texto); });
}

function s_eliminarCampo(p_str_id) {
    s_eliminarSincronizador('Campo', 'p_str_idCampo', p_str_id);
}

function s_eliminarEstado(p_str_id) {
    s_eliminarSincronizador('Estado', 'p_str_idEstado', p_str_id);
}

// Indicadores: lista, filtros del elegido y resultado.
function s_abrirIndicador() {
    s_cargarContenido('/Reporte/CargarIndicadores');
}

function s_ejecutarIndicador() {
    var l_job = fp_job_recogerCampos('divIndicadorFiltro');
    delete l_job.atributos;
    l_job.id = document.getElementById('bus_indicador').value;
    s_postJson('/Reporte/EjecutarIndicadores', l_job, function (p_str_html) {
        document.getElementById('divIndicadorResultado').innerHTML = p_str_html;
    });
}

// Asistente de compras: una orden por proveedor elegido y el enlace al PDF de cada una.
function s_crearOrdenesCompra() {
    var l_job = { subtipoDoc: document.getElementById('bus_subtipoOC').value, productos: [] };
    var l_arr = document.querySelectorAll('input.chkCompra');
    for (var i = 0; i < l_arr.length; i++) {
        if (!l_arr[i].checked) { continue; }
        var l_str_producto = l_arr[i].getAttribute('data-producto');
        var l_str_proveedor = document.getElementById('bus_proveedor_' + l_str_producto).value;
        var l_arr_costos = document.querySelectorAll('.proveedor_' + l_str_producto + '[data-proveedor="' + l_str_proveedor + '"]');
        l_job.productos.push({ id_producto: l_str_producto, id_proveedor: l_str_proveedor, costo: l_arr_costos.length ? l_arr_costos[0].getAttribute('data-costo') : '0' });
    }
    s_postJson('/AsistenteCompras/CrearOrdenesCompra', l_job, function (p_str_texto) {
        var l_str_respuesta = JSON.parse(p_str_texto);
        if (l_str_respuesta.indexOf('error|') === 0) {
            document.getElementById('lbl_respuestaCompras').textContent = l_str_respuesta.split('|')[1];
            return;
        }
        var l_arr_ordenes = JSON.parse(l_str_respuesta);
        var l_ul = document.getElementById('ul_ordenesCompra');
        for (var j = 0; j < l_arr_ordenes.length; j++) {
            l_ul.insertAdjacentHTML('beforeend', '<li><a href="' + l_arr_ordenes[j].url + '" target="_blank">' + l_arr_ordenes[j].documento
                + '</a> <a href="#" onclick="s_abrirPdfOrden(' + l_arr_ordenes[j].id + '); return false;">PDF</a></li>');
        }
    });
}

function s_abrirPdfOrden(p_str_id) {
    s_peticion('POST', '/AsistenteCompras/ObtenerLinkPdf', 'p_str_id=' + p_str_id, 'application/x-www-form-urlencoded', function (p_str_texto) {
        var l_str_respuesta = JSON.parse(p_str_texto);
        if (l_str_respuesta.indexOf('error|') === 0) { document.getElementById('lbl_respuestaCompras').textContent = l_str_respuesta.split('|')[1]; } else { window.open(l_str_respuesta, '_blank'); }
    });
}

// Botones de cada fila de las grillas de documentos.
function s_abrirInfoAdicional(p_str_id) {
    s_cargarContenido('/Atributos/InfoAdicional?id_documento=' + p_str_id);
}

function s_edicionSOL(p_str_id) {
    s_cargarContenido('/Samm/CrearSOL?id=' + p_str_id);
}

function cargarHistoricoEstados(p_str_id) {
    s_cargarContenido('/MisSolicitudes/ConsultarEstadosDocumento?p_str_id=' + p_str_id);
}

// Historial de comentarios del documento con el formulario para uno nuevo debajo.
var t_str_documentoComentario = '';
function cargarHistoricoComentario(p_str_id) {
    t_str_documentoComentario = p_str_id;
    s_cargarContenido('/MisSolicitudes/ConsultarComentariosDocumento?p_str_id=' + p_str_id, function () {
        var l_div = document.createElement('div');
        l_div.id = 'div_nuevoComentario';
        document.getElementById('div_contenidoEmergente').appendChild(l_div);
        s_cargarEn('div_nuevoComentario', '/MisSolicitudes/CargarComentario?p_str_idDocumento=' + p_str_id);
    });
}

// Guarda el comentario del formulario (div_comentario).
function s_guardarComentario() {
    var l_job = fp_job_recogerCampos('div_comentario');
    l_job.id_documento = t_str_documentoComentario;
    s_postJson('/Comentarios/GuardarComentario', l_job, function (p_str_texto) {
        var l_str_respuesta = JSON.parse(p_str_texto);
        if (l_str_respuesta.indexOf('ok|') === 0) {
            cargarHistoricoComentario(t_str_documentoComentario);
            s_recargarMisSolicitudes();
        } else {
            alert(l_str_respuesta.split('|')[1]);
        }
    });
}

// La caja de comentario de cada fila responde al comentario abierto del documento.
document.addEventListener('change', function (p_evt) {
    var l_txt = p_evt.target;
    if (!l_txt.id || l_txt.id.indexOf('txt_gridcomentario_') !== 0) { return; }
    var l_str_documento = l_txt.id.substring(19);
    s_postJson('/Comentarios/GuardarComentario', {
        id_documento: document.getElementById('hdd_gridComentarioDoc_' + l_str_documento).value,
        id_comentarioPadre: document.getElementById('hdd_gridComentarioPadre_' + l_str_documento).value,
        comentario: l_txt.value
    }, function (p_str_texto) {
        var l_str_respuesta = JSON.parse(p_str_texto);
        if (l_str_respuesta.indexOf('ok|') === 0) { s_recargarMisSolicitudes(); } else { alert(l_str_respuesta.split('|')[1]); }
    });
});

function fp_s_mensajeEstado(p_div, p_str_mensaje) {
    if (!document.getElementById('lbl_respuestaEstado')) { p_div.insertAdjacentHTML('beforeend', '<p id="lbl_respuestaEstado"></p>'); }
    document.getElementById('lbl_respuestaEstado').textContent = p_str_mensaje;
}

// Cambio de estado: valida los campos obligatorios y publica en multipart el JSON primero y
// luego los archivos.
function s_guardarCambioEstado() {
    var l_div = document.getElementById('div_cambioEstado');
    var l_arr_obligatorios = l_div.querySelectorAll('[required]');
    for (var i = 0; i < l_arr_obligatorios.length; i++) {
        if (!l_arr_obligatorios[i].value) {
            l_arr_obligatorios[i].focus();
            fp_s_mensajeEstado(l_div, 'Complete los campos obligatorios');
            return;
        }
    }
    var l_str_documento = document.getElementById('id_documento').value;
    var l_job = { id_documento: l_str_documento, id_estado: document.getElementById('id_estado').value };
    l_job['notas_' + l_str_documento] = document.getElementById('notas_' + l_str_documento).value;
    l_job['bus_motivo_' + l_str_documento] = document.getElementById('bus_motivo_' + l_str_documento).value;
    if (document.getElementById('correo')) { l_job.correo = document.getElementById('correo').value; }
    var l_frm = new FormData();
    l_frm.append('json', JSON.stringify(l_job));
    var l_arr_archivos = document.getElementById('flp_anexos').files;
    for (var j = 0; j < l_arr_archivos.length; j++) { l_frm.append('archivo' + j, l_arr_archivos[j]); }
    s_peticion('POST', '/CambioEstado/GuardarCambioEstado', l_frm, null, function (p_str_texto) {
        var l_str_respuesta = JSON.parse(p_str_texto);
        if (l_str_respuesta.indexOf('"respuesta":200') >= 0) {
            s_cerrarVentanaEmergente();
            s_recargarMisSolicitudes();
        } else {
            fp_s_mensajeEstado(l_div, l_str_respuesta);
        }
    });
}

// Destinatarios del correo por nombre, correo o tipo.
function seleccionarTipoCorreo(p_str_tipo) {
    var l_hdd = { nombre: 'hddNombre', email: 'hddEmail', tipo: 'hddTipoCorreo' }[p_str_tipo];
    document.getElementById('bus_correo_coleccion').value = document.getElementById(l_hdd).value;
    document.getElementById('txt_bus_correo').value = '';
}
