-- Periods, profiles, users and third parties. Profiles and users belong to no company.
alter table centros add column if not exists programa text, add column if not exists fecact timestamp;

create table if not exists lapsos (
  id_emp integer not null references empresas on delete cascade,
  codlap text not null, nomlap text, fecini date, fecfin date, estcie boolean,
  activo boolean not null default false, codusu text, fecact timestamp,
  primary key (id_emp, codlap)
);

-- A work's closing state for a period.
create table if not exists lapsos_centros (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  codlap text not null, estcie boolean, codusu text, fecact timestamp,
  primary key (id_obra, codlap),
  foreign key (id_emp, codlap) references lapsos on delete cascade
);

create table if not exists perfiles (
  codperf text primary key, nomperf text, codusu text
);

-- One row per profile and module: open, new, edit, delete and print.
create table if not exists perfiles_det (
  codperf text not null references perfiles on delete cascade,
  codmod text not null,
  modent boolean not null default false, modnue boolean not null default false,
  modedi boolean not null default false, modeli boolean not null default false,
  modimp boolean not null default false, codusu text,
  primary key (codperf, codmod)
);

create table if not exists usuarios (
  codusr text primary key, nomusu text, conusu text, codperf text, supusu boolean, inactivo boolean,
  fecexp date, codusu text, codusr2 text, clave2 text, email text, clave text, servicio text, ssl boolean
);

-- The works that a user may use.
create table if not exists usuarios_centros (
  codusr text not null references usuarios on delete cascade,
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  codusu text,
  primary key (codusr, id_obra)
);

create table if not exists terceros (
  id_prov serial primary key,
  id_emp integer not null references empresas on delete cascade,
  codpro text not null, nompro text, nom_rep text, nitpro text, dv text, fecter date, tipoid text,
  tipper text, codpais text, coddep text, codciu text, dirpro text, telefo text, contacto text,
  email text, web text, plaind text, reg_mtl text, ciiu text, clase text, observa text,
  especializa text, cliente boolean, inactivo boolean, proveedor boolean, contratista boolean,
  provisional boolean, grancon boolean, regcom boolean, regsim boolean, autret boolean,
  autret1 boolean, act_ind boolean, act_com boolean, act_ser boolean, ica boolean, tarifa numeric,
  tasa numeric, codusu text, fecact timestamp
);

-- Economic activity codes and classes of third parties.
create table if not exists prov_ciiu (
  id_emp integer not null references empresas on delete cascade,
  codciiu text not null, nomciiu text, codusu text, fecact timestamp,
  primary key (id_emp, codciiu)
);

create table if not exists prov_clases (
  id_emp integer not null references empresas on delete cascade,
  codclase text not null, nomclase text, codusu text, fecact timestamp,
  primary key (id_emp, codclase)
);

-- A third party's discount and payment terms, and the resource groups it supplies.
create table if not exists prov_dsctos (
  id_emp integer not null references empresas on delete cascade,
  id_prov integer not null references terceros on delete cascade,
  codigo text not null, nro_dias integer, porcent numeric, predetermi boolean,
  primary key (id_prov, codigo)
);

create table if not exists prov_pagos (
  id_emp integer not null references empresas on delete cascade,
  id_prov integer not null references terceros on delete cascade,
  codigo text not null, nro_dias integer, porcent numeric, predetermi boolean,
  primary key (id_prov, codigo)
);

create table if not exists prov_grupos (
  id_emp integer not null references empresas on delete cascade,
  id_prov integer not null references terceros on delete cascade,
  codgru text not null, codusu text,
  primary key (id_prov, codgru)
);
