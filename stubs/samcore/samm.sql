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
insert into seg_funcionalidad values (7, 'Cambiar clave', 'USUARIO', 'vpn_key', 0, 1, '', 'location.href=''/Login/ActualizacionClave''; return false;');
insert into seg_funcionalidad values (8, 'Acerca de', 'USUARIO', 'info', 0, 2, '', 's_cargarContenido(''/Login/Acerca''); return false;');
insert into seg_funcionalidad values (9, 'Salir', 'USUARIO', 'exit_to_app', 0, 3, '', 'location.href=''/Login/salir''; return false;');
create table seg_perfil_funcionalidad (id_perfil integer, id_funcionalidad integer);
insert into seg_perfil_funcionalidad select 1, id from seg_funcionalidad;
insert into seg_perfil_funcionalidad select 2, id from seg_funcionalidad where id in (1, 2, 7, 8, 9);
