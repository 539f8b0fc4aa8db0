-- Resource catalogues and indirect costs. Groups, lines, incidences and indirect costs are a
-- company's; resources, phases, currencies, crews and a work's indirect costs are a work's (its base
-- centro "000" holds the company's master data).
create table if not exists grupos (
  id_grupo serial primary key,
  id_emp integer not null references empresas on delete cascade,
  cod_grupo text not null, nom_grupo text, tipo text, codusu text,
  unique (id_emp, cod_grupo)
);

-- A line belongs to its group by cod_grupo.
create table if not exists lineas (
  id_linea serial primary key,
  id_emp integer not null references empresas on delete cascade,
  cod_linea text not null, nom_linea text, cod_grupo text, codusu text,
  unique (id_emp, cod_linea)
);

-- marrec marks a resource for the bulk jobs; por_ivaded is the deductible VAT that
-- ActualizarPorcentajes sets.
create table if not exists recursos (
  id_recurso serial primary key,
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  tipo text, cod_recurso text not null, nom_recurso text, und_recurso text, cod_linea text,
  fecuni timestamp, ivarec boolean, desconta boolean, activo boolean, conable boolean,
  poriva numeric, preuni numeric, pordes numeric, prebas numeric, kprest numeric, ivaex boolean,
  codref text, stock integer, preunialt numeric, trm boolean, temporal boolean, moneda text,
  cod_fase text, peso numeric, factor numeric, codusu text, codobr text, id_prov integer,
  marrec boolean not null default false, por_ivaded numeric,
  unique (id_obra, cod_recurso)
);

create table if not exists fases (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  cod_fase text not null, nom_fase text, codusu text,
  primary key (id_obra, cod_fase)
);

create table if not exists monedas (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  codigo text not null, descripcion text, tipo text, tasa numeric, codusu text, fecact timestamp,
  primary key (id_obra, codigo)
);

create table if not exists cuadrillas (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  cod_cuadrilla text not null, nom_cuadrilla text, observacion text, codusu text, fecact timestamp,
  primary key (id_obra, cod_cuadrilla)
);

create table if not exists incidencias (
  id_emp integer not null references empresas on delete cascade,
  codinc text not null, nominc text, codusu text,
  primary key (id_emp, codinc)
);

create table if not exists indirectos (
  id_emp integer not null references empresas on delete cascade,
  codnov text not null, nomnov text, tipnov text, valnov text, forope text, codusu text,
  primary key (id_emp, codnov)
);

-- The other indirect costs (novapl) that indirect cost codnov applies over.
create table if not exists indirectos_det (
  id_emp integer not null references empresas on delete cascade,
  codnov text not null, novapl text not null, codusu text,
  primary key (id_emp, codnov, novapl)
);

-- A work's percentage of an indirect cost, and its detail lines.
create table if not exists indirectos_centro (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  codnov text not null, pornov numeric, codusu text,
  primary key (id_obra, codnov)
);

create table if not exists indirectos_centro_det (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  codnov text not null, codigo text not null, nombre text, unidad text, cantidad numeric,
  disp numeric, valor numeric, porcentaje numeric, factor numeric, codusu text,
  primary key (id_obra, codnov, codigo)
);
