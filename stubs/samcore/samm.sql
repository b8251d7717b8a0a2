-- Stand-in database (SQLite) for the maker's SQL Server database: schema and a small seed.
-- Passwords are stored as SHA-256 hex: admin / Admin123, cliente / Cliente123, tecnico / Tecnico123.
create table seg_perfil (id integer primary key, perfil text);
insert into seg_perfil values (1, 'Superadministrador'), (2, 'Cliente');

create table ter_tercero (id integer primary key, tercero text, telefono text, correo text, id_formaDePago integer, tiempoEntrega integer, active integer default 1);
insert into ter_tercero values (1, 'Empresa Cliente S.A.', '6015550101', 'compras@cliente.test', 1, 5, 1);
insert into ter_tercero values (2, 'Proveedor Industrial Ltda.', '6015550202', 'ventas@proveedor.test', 1, 3, 1);
insert into ter_tercero values (3, 'Suministros del Norte', '6015550303', 'info@norte.test', 1, 8, 1);

create table seg_usuario (id integer primary key, usuario text unique, nombre text, correo text, clave text, id_perfil integer, id_tercero integer, cambiarClave boolean default 0, fechaUltimoCambioClave_fh text, active integer default 1);
insert into seg_usuario values (1, 'admin', 'Administrador General', 'admin@samm.test', '3b612c75a7b5048a435fb6ec81e52ff92d6d795a8b5a9c17070f6a63c97a53b2', 1, 0, 0, date('now'), 1);
insert into seg_usuario values (2, 'cliente', 'Carlos Cliente', 'carlos@cliente.test', '34e422278ea745b5d87ba6592f0ea3fe32a2eb7593f5960ac72d7094fb121f3d', 2, 1, 0, date('now'), 1);
insert into seg_usuario values (3, 'tecnico', 'Tatiana Tecnica', 'tatiana@cliente.test', '9aa3c98ffbadb9247e2be2182ed6cabd991ad32053fc1d154d8c542a444e03a7', 2, 1, 0, date('now'), 1);

create table seg_token (token text primary key, id_usuario integer, fecha text default current_timestamp);

create table gen_parametro (nombre text, grupo text, valor text);
insert into gen_parametro values ('diasCambioClave', 'seguridad', '90'), ('registrosDrop', 'otros', '10'), ('remitente', 'correo', 'no-responder@samm.test');

create table seg_funcionalidad (id integer primary key, funcionalidad text, url text, urlImagen text, id_funcionalidad integer, orden integer, nombreControl text, nombreComando text);
insert into seg_funcionalidad values (1, 'Mis solicitudes', 'Index/MisSolicitudes', 'assignment', 0, 1, '', '');
insert into seg_funcionalidad values (2, 'Equipos', 'Index/Samm', 'build', 0, 2, '', '');
insert into seg_funcionalidad values (3, 'Configuracion', '', 'settings', 0, 3, 'mn_configuracion', '');
insert into seg_funcionalidad values (4, 'Maestros', 'Index/Maestros', 'list', 3, 1, '', '');
insert into seg_funcionalidad values (5, 'Integracion', 'Index/Sincronizador', 'sync', 3, 2, '', '');
insert into seg_funcionalidad values (6, 'Asistente de compras', 'Index/AsistenteCompras', 'shopping_cart', 0, 4, '', '');
insert into seg_funcionalidad values (7, 'Cambiar clave', 'USUARIO', 'vpn_key', 0, 1, '', 'location.href=''/Login/ActualizacionClave''; return false;');
insert into seg_funcionalidad values (8, 'Acerca de', 'USUARIO', 'info', 0, 2, '', 's_cargarContenido(''/Login/Acerca''); return false;');
insert into seg_funcionalidad values (9, 'Salir', 'USUARIO', 'exit_to_app', 0, 3, '', 'location.href=''/Login/salir''; return false;');
create table seg_perfil_funcionalidad (id_perfil integer, id_funcionalidad integer);
insert into seg_perfil_funcionalidad select 1, id from seg_funcionalidad;
insert into seg_perfil_funcionalidad select 2, id from seg_funcionalidad where id in (1, 2, 7, 8, 9);

-- Documents: subtypes (per profile), states with allowed transitions and reasons, priorities.
create table ter_sucursal (id integer primary key, sucursal text, id_tercero integer, active integer default 1);
insert into ter_sucursal values (1, 'Sede Norte', 1, 1), (2, 'Sede Sur', 1, 1), (3, 'Bodega Central', 2, 1);

create table doc_subtipoDocumento (id integer primary key, subtipoDocumento text, tabla text, prefijo text, cargarSolicitante boolean default 0, active integer default 1);
insert into doc_subtipoDocumento values (1, 'Solicitud de servicio', 'doc_documento.solicitud', 'SOL', 1, 1);
insert into doc_subtipoDocumento values (2, 'Solicitud de garantia', 'doc_documento.solicitud', 'SG', 0, 1);
insert into doc_subtipoDocumento values (3, 'Orden de trabajo correctiva', 'doc_documento.ot', 'OTC', 0, 1);
insert into doc_subtipoDocumento values (4, 'Orden de compra', 'doc_documento.ordenCompra', 'OC', 0, 1);
create table doc_subtipoDocumento_perfil (id_perfil integer, id_subtipoDocumento integer);
insert into doc_subtipoDocumento_perfil values (1, 1), (1, 2), (1, 3), (1, 4), (2, 1), (2, 3);

create table doc_estadoTipoDocumento (id integer primary key, estadoTipoDocumento text, codigo text, id_subtipoDocumento integer, inicial boolean default 0, final boolean default 0, observacionesObligatorio boolean default 0, motivoObligatorio boolean default 0, reglaCorreo boolean default 0, active integer default 1);
insert into doc_estadoTipoDocumento values (1, 'Abierta', 'SOL-AB', 1, 1, 0, 0, 0, 0, 1);
insert into doc_estadoTipoDocumento values (2, 'En proceso', 'SOL-EP', 1, 0, 0, 0, 0, 0, 1);
insert into doc_estadoTipoDocumento values (3, 'Cerrada', 'SOL-CE', 1, 0, 1, 1, 0, 1, 1);
insert into doc_estadoTipoDocumento values (4, 'Anulada', 'SOL-AN', 1, 0, 1, 0, 1, 0, 1);
insert into doc_estadoTipoDocumento values (5, 'Registrada', 'SG-RE', 2, 1, 0, 0, 0, 0, 1);
insert into doc_estadoTipoDocumento values (6, 'Aprobada', 'SG-AP', 2, 0, 1, 0, 0, 0, 1);
insert into doc_estadoTipoDocumento values (7, 'Programada', 'OT-PR', 3, 1, 0, 0, 0, 0, 1);
insert into doc_estadoTipoDocumento values (8, 'Ejecutada', 'OT-EJ', 3, 0, 1, 0, 0, 0, 1);
insert into doc_estadoTipoDocumento values (9, 'Emitida', 'OC-EM', 4, 1, 0, 0, 0, 0, 1);
create table doc_transicionEstado (id_estadoOrigen integer, id_estadoDestino integer);
insert into doc_transicionEstado values (1, 2), (1, 4), (2, 3), (2, 4), (5, 6), (7, 8);
create table doc_motivoestado (id integer primary key, motivoestado text, codigo text, id_estadoTipoDocumento integer, active integer default 1);
insert into doc_motivoestado values (1, 'Duplicada', 'DUP', 4, 1), (2, 'Solicitud errada', 'ERR', 4, 1), (3, 'Resuelta', 'RES', 3, 1);

create table doc_prioridad (id integer primary key, prioridad text, dias integer, active integer default 1);
insert into doc_prioridad values (1, 'Alta', 1, 1), (2, 'Media', 3, 1), (3, 'Baja', 7, 1);

-- Equipment (a component has id_equipo = its parent).
create table equ_estadoEquipo (id integer primary key, estadoEquipo text, activo boolean, active integer default 1);
insert into equ_estadoEquipo values (1, 'Operativo', 1, 1), (2, 'Fuera de servicio', 0, 1);
create table equ_catalogoEquipo (id integer primary key, catalogoEquipo text, active integer default 1);
insert into equ_catalogoEquipo values (1, 'Compresores', 1), (2, 'Bombas', 1), (3, 'Motores', 1);
create table equ_equipo (id integer primary key, equipo text, codigo text, serial text, id_equipo integer default 0, id_catalogoEquipo integer, id_tercero integer, id_sucursal integer, id_estadoEquipo integer, ubicacion text, nombreContacto text, marca text, modelo text, fechaInstalacion text, active integer default 1);
insert into equ_equipo values (1, 'Compresor de aire', 'EQ-001', 'SN-1001', 0, 1, 1, 1, 1, 'Planta 1, cuarto de maquinas', 'Luis Mantenimiento', 'Atlas', 'GA-30', '2021-03-15', 1);
insert into equ_equipo values (2, 'Bomba centrifuga', 'EQ-002', 'SN-2002', 0, 2, 1, 2, 2, 'Tanque de agua', 'Ana Operaciones', 'Grundfos', 'CR-10', '2022-07-01', 1);
insert into equ_equipo values (3, 'Motor electrico del compresor', 'EQ-003', 'SN-3003', 1, 3, 1, 1, 1, 'Planta 1, cuarto de maquinas', 'Luis Mantenimiento', 'Siemens', '1LE1', '2021-03-15', 1);
insert into equ_equipo values (4, 'Filtro de aire del compresor', 'EQ-004', 'SN-4004', 1, 1, 1, 1, 1, 'Planta 1, cuarto de maquinas', 'Luis Mantenimiento', 'Atlas', 'FA-2', '2021-03-15', 1);
create view equ_equipo_consulta as select e.id, e.equipo, e.codigo as equipo_codigo, e.serial as equipo_serial, e.id_equipo, e.id_catalogoEquipo, e.ubicacion, e.nombreContacto,
  t.telefono as ter_tercero_telefono, es.estadoEquipo as equ_estadoEquipo_estadoEquipo, es.activo as equ_estadoEquipo_activo, s.sucursal as ter_sucursal_sucursal, e.id_tercero, e.active
  from equ_equipo e left join ter_tercero t on t.id = e.id_tercero left join equ_estadoEquipo es on es.id = e.id_estadoEquipo left join ter_sucursal s on s.id = e.id_sucursal;

-- Documents (requests, work orders, purchase orders) and their views.
create table doc_documento (id integer primary key, tabla text, prefijo text, documento_numero integer, id_subtipoDocumento integer, id_estadoTipoDocumento integer,
  id_tercero_cliente integer, id_sucursal integer, id_equipo integer, id_prioridad integer, id_usuario_asignado integer, descripcion text, fechaLimite text,
  nombreSolicitante text, telefonoSolicitante text, correoSolicitante text, id_tercero_proveedor integer, esUrgente integer default 0, horasEstimadas double, fechaSugerida_fh text, id_formaPago integer, costo double, id_usuario_creo integer, fechacreacion text default current_timestamp, active integer default 1);
insert into doc_documento values (1, 'doc_documento.solicitud', 'SOL', 1, 1, 1, 1, 1, 1, 1, null, 'El compresor hace ruido al arrancar', '2026-12-14', 'Carlos Cliente', '3001112233', 'carlos@cliente.test', null, 0, 2.5, null, null, null, 2, '2026-12-01 08:00:00', 1);
insert into doc_documento values (2, 'doc_documento.solicitud', 'SOL', 2, 1, 2, 1, 2, 2, 2, 1, 'La bomba no arranca', '2026-12-16', 'Carlos Cliente', '3001112233', 'carlos@cliente.test', null, 0, 4.25, null, null, null, 2, '2026-12-02 09:30:00', 1);
insert into doc_documento values (3, 'doc_documento.solicitud', 'SOL', 3, 1, 3, 1, 1, 1, 3, 1, 'Cambio de filtro', '2026-12-09', 'Carlos Cliente', '3001112233', 'carlos@cliente.test', null, 0, null, null, null, null, 2, '2026-11-15 10:00:00', 1);
insert into doc_documento values (4, 'doc_documento.solicitud', 'SG', 1, 2, 5, 1, 2, 2, 2, null, 'Garantia de la bomba', '2026-12-18', 'Tatiana Tecnica', '3004445566', 'tatiana@cliente.test', null, 0, null, null, null, null, 3, '2026-10-20 11:00:00', 1);
insert into doc_documento values (5, 'doc_documento.ot', 'OTC', 1, 3, 7, 1, 1, 1, 1, 1, 'Revision del compresor', '2026-12-15', null, null, null, null, 0, null, null, null, null, 1, '2026-12-03 12:00:00', 1);
create view doc_documento_solicitud as select d.id, d.prefijo || '-' || d.documento_numero as documento, d.prefijo, d.documento_numero, d.id_subtipoDocumento, st.subtipoDocumento as doc_subtipoDocumento_subtipoDocumento,
  d.id_tercero_cliente, t.tercero as ter_tercero_cliente_tercero, d.id_sucursal, s.sucursal as ter_sucursal_sucursal, d.id_equipo, eq.equipo as equ_equipo_equipo,
  d.id_prioridad, p.prioridad as doc_prioridad_prioridad, d.descripcion, d.fechaLimite, d.nombreSolicitante, d.telefonoSolicitante, d.correoSolicitante, d.esUrgente, d.horasEstimadas,
  d.id_estadoTipoDocumento, d.id_estadoTipoDocumento as doc_documento_solicitud_id_estadoTipoDocumento, e.estadoTipoDocumento as doc_estadoTipoDocumento_estadoTipoDocumento,
  d.id_usuario_creo, d.fechacreacion, d.active
  from doc_documento d left join doc_subtipoDocumento st on st.id = d.id_subtipoDocumento left join ter_tercero t on t.id = d.id_tercero_cliente left join ter_sucursal s on s.id = d.id_sucursal
  left join equ_equipo eq on eq.id = d.id_equipo left join doc_prioridad p on p.id = d.id_prioridad left join doc_estadoTipoDocumento e on e.id = d.id_estadoTipoDocumento
  where d.tabla = 'doc_documento.solicitud';
create view doc_documento_ot as select d.id, d.prefijo || '-' || d.documento_numero as documento, d.prefijo, d.documento_numero, d.id_subtipoDocumento, st.subtipoDocumento as doc_subtipoDocumento_subtipoDocumento,
  d.id_tercero_cliente, t.tercero as ter_tercero_cliente_tercero, d.id_sucursal, s.sucursal as ter_sucursal_sucursal, d.id_equipo, eq.equipo as equ_equipo_equipo,
  d.id_prioridad, p.prioridad as doc_prioridad_prioridad, d.id_usuario_asignado, u.nombre as seg_usuario_asignado_nombre, d.descripcion, d.fechaLimite,
  d.id_estadoTipoDocumento, e.estadoTipoDocumento as doc_estadoTipoDocumento_estadoTipoDocumento, d.id_usuario_creo, d.fechacreacion, d.active
  from doc_documento d left join doc_subtipoDocumento st on st.id = d.id_subtipoDocumento left join ter_tercero t on t.id = d.id_tercero_cliente left join ter_sucursal s on s.id = d.id_sucursal
  left join equ_equipo eq on eq.id = d.id_equipo left join doc_prioridad p on p.id = d.id_prioridad left join doc_estadoTipoDocumento e on e.id = d.id_estadoTipoDocumento
  left join seg_usuario u on u.id = d.id_usuario_asignado
  where d.tabla = 'doc_documento.ot';

-- State history and comments.
create table doc_documento_estadoTipoDocumento (id integer primary key, id_documento integer, id_estadoTipoDocumento integer, notas text, id_usuario integer, fecha text default current_timestamp);
insert into doc_documento_estadoTipoDocumento (id_documento, id_estadoTipoDocumento, notas, id_usuario, fecha) values (1, 1, 'Creada', 2, '2026-12-01 08:00:00'), (2, 1, 'Creada', 2, '2026-12-02 09:30:00'), (2, 2, 'Tecnico asignado', 1, '2026-12-02 14:00:00'),
  (3, 1, 'Creada', 2, '2026-12-02 10:00:00'), (3, 2, '', 1, '2026-12-03 08:00:00'), (3, 3, 'Filtro cambiado', 1, '2026-12-04 16:00:00'), (4, 5, 'Creada', 3, '2026-12-03 11:00:00'), (5, 7, 'Creada', 1, '2026-12-03 12:00:00');
create table doc_documentoComentario (id integer primary key, id_documento integer, documentoComentario text, comentario text, cerrada boolean default 0, recordar boolean default 0, relevante boolean default 0,
  id_comentarioPadre integer default 0, id_usuario integer, id_usuarioOriginal integer, fechaOriginal text default current_timestamp, fechaOrden text default current_timestamp);
insert into doc_documentoComentario (id_documento, documentoComentario, comentario, cerrada, id_usuario, id_usuarioOriginal, fechaOriginal, fechaOrden) values
  (1, 'Comentario', 'Se programa visita para el lunes', 1, 1, 1, '2026-12-01 09:00:00', '2026-12-01 09:00:00'),
  (1, 'Comentario', 'Esperando repuesto del proveedor', 0, 1, 1, '2026-12-02 10:00:00', '2026-12-02 10:00:00'),
  (2, 'Comentario', 'Revisar el tablero electrico', 0, 2, 2, '2026-12-02 15:00:00', '2026-12-02 15:00:00');

-- Attributes per subtype and their values per document.
create table cat_atributo (id integer primary key, atributo text, tipo text, id_subtipoDocumento integer, id_opcionPadre integer, infoAdicional boolean default 0, orden integer, active integer default 1);
insert into cat_atributo values (1, 'Area afectada', 'lista', 1, null, 1, 1, 1);
insert into cat_atributo values (2, 'Requiere parada de planta', 'listaCondicional', 1, null, 1, 2, 1);
insert into cat_atributo values (3, 'Horas estimadas de parada', 'numero', 1, 3, 0, 3, 1);
insert into cat_atributo values (4, 'Observaciones del solicitante', 'texto', 1, null, 0, 4, 1);
insert into cat_atributo values (5, 'Numero de factura', 'texto', 2, null, 1, 1, 1);
insert into cat_atributo values (6, 'Tipo de falla', 'lista', 3, null, 0, 1, 1);
create table cat_atributoOpcion (id integer primary key, opcion text, id_atributo integer);
insert into cat_atributoOpcion values (1, 'Produccion', 1), (2, 'Servicios generales', 1), (3, 'Si', 2), (4, 'No', 2), (5, 'Mecanica', 6), (6, 'Electrica', 6);
create table doc_documentoAtributo (id integer primary key, id_documento integer, id_atributo integer, valor text);
insert into doc_documentoAtributo (id_documento, id_atributo, valor) values (1, 1, '1'), (1, 2, '4'), (1, 4, 'Urgente antes del turno de noche'), (2, 1, '2');

-- Editable fields per table, as ControlSamm reads them.
create table gen_campo (id integer primary key, tabla text, campo text, item text, tipo text, filtro text default '', tablaRef text, opciones text, valorDefecto text, orden integer, obligatorio boolean default 0);
insert into gen_campo (tabla, campo, item, tipo, filtro, tablaRef, orden) values
  ('doc_documento.solicitud', 'id_subtipoDocumento', 'Tipo de solicitud', 'tabla', '', null, 1),
  ('doc_documento.solicitud', 'id_tercero_cliente', 'Cliente', 'tabla', '', 'ter_tercero', 2),
  ('doc_documento.solicitud', 'id_sucursal', 'Sucursal', 'tabla', 'id_tercero=', null, 3),
  ('doc_documento.solicitud', 'id_equipo', 'Equipo', 'tabla', '', null, 4),
  ('doc_documento.solicitud', 'id_prioridad', 'Prioridad', 'tabla', '', null, 5),
  ('doc_documento.solicitud', 'fechaLimite', 'Fecha limite', 'fecha', '', null, 6),
  ('doc_documento.solicitud', 'nombreSolicitante', 'Solicitante', 'texto', '', null, 7),
  ('doc_documento.solicitud', 'telefonoSolicitante', 'Telefono', 'texto', '', null, 8),
  ('doc_documento.solicitud', 'correoSolicitante', 'Correo', 'texto', '', null, 9),
  ('doc_documento.solicitud', 'horasEstimadas', 'Horas estimadas', 'numero', '', null, 10),
  ('doc_documento.solicitud', 'esUrgente', 'Urgente', 'boolean', '', null, 11),
  ('doc_documento.solicitud', 'descripcion', 'Descripcion', 'texto', '', null, 12),
  ('doc_documento.ot', 'id_subtipoDocumento', 'Tipo de orden', 'tabla', '', null, 1),
  ('doc_documento.ot', 'id_tercero_cliente', 'Cliente', 'tabla', '', 'ter_tercero', 2),
  ('doc_documento.ot', 'id_sucursal', 'Sucursal', 'tabla', 'id_tercero=', null, 3),
  ('doc_documento.ot', 'id_equipo', 'Equipo', 'tabla', '', null, 4),
  ('doc_documento.ot', 'id_prioridad', 'Prioridad', 'tabla', '', null, 5),
  ('doc_documento.ot', 'id_usuario_asignado', 'Asignado a', 'tabla', '', null, 6),
  ('doc_documento.ot', 'fechaLimite', 'Fecha limite', 'fecha', '', null, 7),
  ('doc_documento.ot', 'descripcion', 'Descripcion', 'texto', '', null, 8);
update gen_campo set valorDefecto='[{"id":"Revision general","opcion":"Revision general"},{"id":"Mantenimiento preventivo","opcion":"Mantenimiento preventivo"}]' where campo='descripcion' and tabla like 'doc_documento.%';
update gen_campo set obligatorio=1 where tabla in ('doc_documento.solicitud', 'doc_documento.ot') and campo in ('id_subtipoDocumento', 'descripcion');

-- Maintenance plans per equipment.
create table equ_planMantenimiento (id integer primary key, planMantenimiento text, id_equipo integer, frecuenciaDias integer, ultimaEjecucion text, active integer default 1);
insert into equ_planMantenimiento values (1, 'Cambio de aceite', 1, 90, '2026-10-01', 1), (2, 'Revision de correas', 1, 30, '2026-11-20', 1), (3, 'Limpieza de impulsor', 2, 180, '2026-07-15', 1);

-- Master tables and the list of masters with the url that opens each.
create table gen_maestro (id integer primary key, maestro text, tabla text, url text, active integer default 1);
insert into gen_maestro values (1, 'Tipos de archivo', 'gen_tipoarchivo', '/Maestros/ConsultarMaestros?tabla=gen_tipoarchivo', 1);
insert into gen_maestro values (2, 'Tipos de pendiente', 'doc_tipopendiente', '/Maestros/ConsultarMaestros?tabla=doc_tipopendiente', 1);
create table gen_tipoarchivo (id integer primary key, tipoarchivo text not null default '', extension text not null default '', active integer default 1);
insert into gen_tipoarchivo (tipoarchivo, extension) values ('Imagen', 'jpg'), ('Documento PDF', 'pdf');
create table doc_tipopendiente (id integer primary key, tipopendiente text not null default '', diasVencimiento integer default 0, active integer default 1);
insert into doc_tipopendiente (tipopendiente, diasVencimiento) values ('Repuesto por llegar', 5), ('Aprobacion del cliente', 2);
insert into gen_campo (tabla, campo, item, tipo, orden) values
  ('gen_tipoarchivo', 'tipoarchivo', 'Tipo de archivo', 'texto', 1), ('gen_tipoarchivo', 'extension', 'Extension', 'texto', 2),
  ('doc_tipopendiente', 'tipopendiente', 'Tipo de pendiente', 'texto', 1), ('doc_tipopendiente', 'diasVencimiento', 'Dias de vencimiento', 'numero', 2),
  ('doc_documentoComentario', 'comentario', 'Comentario', 'texto', 1), ('doc_documentoComentario', 'finalizado', 'Finalizado', 'texto', 2), ('doc_documentoComentario', 'relevante', 'Relevante', 'texto', 3);

-- Failures per equipment catalogue and their analyses.
create table equ_falla (id integer primary key, falla text not null default '', id_catalogoEquipo integer, active integer default 1);
insert into equ_falla values (1, 'No arranca', 1, 1), (2, 'Sobrecalentamiento', 1, 1), (3, 'Fuga de agua', 2, 1);
create table equ_analisisFalla (id integer primary key, id_falla integer, causa text not null default '', efecto text not null default '', solucion text not null default '');
insert into equ_analisisFalla (id_falla, causa, efecto, solucion) values
  (1, 'Fusible quemado', 'El equipo no enciende', 'Cambiar el fusible'), (1, 'Presostato danado', 'No da senal de arranque', 'Calibrar o cambiar el presostato'),
  (2, 'Filtro de aire obstruido', 'Alta temperatura de descarga', 'Limpiar o cambiar el filtro'), (3, 'Sello mecanico gastado', 'Goteo por el eje', 'Cambiar el sello');

-- Integration systems, their points, fields and states.
create table syn_sistemaIntegrar (id integer primary key, sistemaIntegrar text not null default '', url text not null default '', usuario text not null default '', active integer default 1);
insert into syn_sistemaIntegrar values (1, 'ERP contable', 'http://erp.local/api', 'samm', 1);
create table syn_puntoIntegracion (id integer primary key, puntoIntegracion text not null default '', id_sistemaIntegrar integer, tabla text not null default '', metodo text not null default '', active integer default 1);
insert into syn_puntoIntegracion values (1, 'Envio de ordenes de trabajo', 1, 'doc_documento.ot', 'POST', 1);
create table syn_campoIntegracion (id integer primary key, campoIntegracion text not null default '', campoIntegracion_codigo text not null default '', campoLocal text not null default '', tablaAuxiliar text not null default '',
  campoEnlace text not null default '', valorXDefecto text not null default '', tipoDato integer not null default 1, longitud integer not null default 0, esLlave integer not null default 0, orden integer not null default 0, id_puntoIntegracion integer, active integer default 1);
insert into syn_campoIntegracion (campoIntegracion, campoIntegracion_codigo, campoLocal, tipoDato, longitud, esLlave, orden, id_puntoIntegracion) values ('Numero de orden', 'NUMORD', 'documento_numero', 1, 10, 1, 1, 1);
create view syn_campoIntegracion_consulta as select c.*, p.id_sistemaIntegrar as syn_puntoIntegracion_id_sistemaIntegrar from syn_campoIntegracion c join syn_puntoIntegracion p on p.id = c.id_puntoIntegracion;
create table syn_puntoIntegracion_estadoTipoDocumento (id integer primary key, puntoIntegracion_estadoTipoDocumento text not null default '', id_puntoIntegracion integer, id_estadoTipoDocumento integer, active integer default 1);
insert into syn_puntoIntegracion_estadoTipoDocumento (puntoIntegracion_estadoTipoDocumento, id_puntoIntegracion, id_estadoTipoDocumento) values ('Enviar al ejecutar', 1, 8);
create view syn_puntoIntegracion_estadoTipoDocumento_consulta as select e.*, p.id_sistemaIntegrar as syn_puntoIntegracion_id_sistemaIntegrar from syn_puntoIntegracion_estadoTipoDocumento e join syn_puntoIntegracion p on p.id = e.id_puntoIntegracion;
create table syn_tipoDato (id integer primary key, tipoDato text);
insert into syn_tipoDato values (1, 'Texto'), (2, 'Numero'), (3, 'Fecha');
insert into gen_campo (tabla, campo, item, tipo, filtro, tablaRef, orden) values
  ('syn_sistemaIntegrar', 'sistemaIntegrar', 'Sistema', 'texto', '', null, 1), ('syn_sistemaIntegrar', 'url', 'Url', 'texto', '', null, 2), ('syn_sistemaIntegrar', 'usuario', 'Usuario', 'texto', '', null, 3),
  ('syn_puntoIntegracion', 'id_sistemaIntegrar', 'Sistema', 'tabla', '', null, 1), ('syn_puntoIntegracion', 'puntoIntegracion', 'Punto de integracion', 'texto', '', null, 2),
  ('syn_puntoIntegracion', 'tabla', 'Tabla', 'texto', '', null, 3), ('syn_puntoIntegracion', 'metodo', 'Metodo', 'texto', '', null, 4),
  ('syn_campoIntegracion', 'id_puntoIntegracion', 'Punto de integracion', 'tabla', '', null, 1), ('syn_campoIntegracion', 'campoIntegracion', 'Campo', 'texto', '', null, 2),
  ('syn_campoIntegracion', 'campoIntegracion_codigo', 'Codigo', 'texto', '', null, 3), ('syn_campoIntegracion', 'campoLocal', 'Campo local', 'texto', '', null, 4),
  ('syn_campoIntegracion', 'tablaAuxiliar', 'Tabla auxiliar', 'texto', '', null, 5), ('syn_campoIntegracion', 'campoEnlace', 'Campo de enlace', 'texto', '', null, 6),
  ('syn_campoIntegracion', 'valorXDefecto', 'Valor por defecto', 'texto', '', null, 7), ('syn_campoIntegracion', 'tipoDato', 'Tipo de dato', 'numero', '', null, 8),
  ('syn_campoIntegracion', 'longitud', 'Longitud', 'numero', '', null, 9), ('syn_campoIntegracion', 'esLlave', 'Es llave', 'numero', '', null, 10), ('syn_campoIntegracion', 'orden', 'Orden', 'numero', '', null, 11),
  ('syn_puntoIntegracion_estadoTipoDocumento', 'id_puntoIntegracion', 'Punto de integracion', 'tabla', '', null, 1),
  ('syn_puntoIntegracion_estadoTipoDocumento', 'puntoIntegracion_estadoTipoDocumento', 'Descripcion', 'texto', '', null, 2),
  ('syn_puntoIntegracion_estadoTipoDocumento', 'id_estadoTipoDocumento', 'Estado', 'tabla', '', null, 3);

-- Purchases: products, suggested purchases per supplier, order items, report templates.
create table inv_catalogo (id integer primary key, catalogo text, active integer default 1);
insert into inv_catalogo values (1, 'Filtro de aire GA-30', 1), (2, 'Aceite para compresor 5 L', 1), (3, 'Sello mecanico CR-10', 1);
create table com_compraSugerida (id integer primary key, id_producto integer, id_proveedor integer, costo double, observaciones text not null default '', active integer default 1);
insert into com_compraSugerida (id_producto, id_proveedor, costo, observaciones) values (1, 2, 85000.5, 'Entrega inmediata'), (1, 3, 79000.25, 'Bajo pedido'), (2, 2, 120000, ''), (3, 3, 230000, 'Importado');
create table doc_itemDocumento (id integer primary key, id_documento integer, id_catalogo integer, costoEjecutado double);
create table rep_reporte (id integer primary key, reporte text, cabecera text, active integer default 1);
insert into rep_reporte values (1, 'Formato de orden de compra', 'doc_documento_ordenCompra', 1);

-- Indicators: each runs its query with the filter values as parameters (@<filter id>).
create table rep_indicador (id integer primary key, reporte text, sp text, consulta text, active integer default 1);
insert into rep_indicador values (1, 'Solicitudes por mes', 'rep_solicitudesMes',
  'select strftime(''%Y-%m'', fechacreacion) as periodo, count(*) as valor from doc_documento where tabla = ''doc_documento.solicitud'' and date(fechacreacion) between @fechaInicial and @fechaFinal group by 1 order by 1', 1);
insert into rep_indicador values (2, 'Costo promedio sugerido de un producto', 'rep_costoPromedio',
  'select p.catalogo as periodo, round(avg(c.costo), 2) as valor from com_compraSugerida c join inv_catalogo p on p.id = c.id_producto where c.id_producto = @id_producto group by p.catalogo', 1);
create table rep_indicadorFiltro (id integer primary key, id_indicador integer, campo text, item text, tipo text, idtipo text, tablaRef text, orden integer);
insert into rep_indicadorFiltro (id_indicador, campo, item, tipo, idtipo, tablaRef, orden) values
  (1, 'fechaInicial', 'Desde', 'fecha', 'date', null, 1), (1, 'fechaFinal', 'Hasta', 'fecha', 'date', null, 2), (2, 'id_producto', 'Producto', 'tabla', 'int', 'inv_catalogo', 1);
