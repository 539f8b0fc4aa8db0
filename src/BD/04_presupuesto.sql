-- Budget activities, the start certificate, cash flow, the quantities' detail, scenarios and audit
-- rows: a work's rows.
-- An activity is its APU's quantity (canana) in a chapter and front of the work; cosana is canana x
-- preana. marana marks it for the bulk jobs; aditivo marks an additive. A forced APU delete takes its
-- activities along.
create table if not exists actividades (
  id_actividad serial primary key,
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  id_apu integer not null references apus on delete cascade,
  id_capitulo integer references capitulos on delete set null,
  id_frente integer references frentes on delete set null,
  cod_alterno text, nom_actividad text, und_actividad text, nom_largo_actividad text, tipana text,
  ordana text, estado text, auxiliar text, conable boolean, conable2 boolean, adirecto boolean,
  state boolean, autoriza boolean, autoriza2 boolean, pausa boolean, canana numeric not null default 0,
  aiualt numeric, preana numeric not null default 0, cosana numeric not null default 0, descriptor text,
  grafico text, marana boolean not null default false, aditivo boolean not null default false, codusu text
);

-- A line of the work's start certificate: the activities whose cod_alterno is its codigo run from
-- fecini to fecfin; avance is its progress in percent, completado marks it done.
create table if not exists actas_iniciacion (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  codigo text not null, descripcion text, fecini date, fecfin date, chkfecini boolean, chkfecfin boolean,
  duracion numeric, responsable text, avance numeric, completado boolean, observacion text,
  sci text, scc text, sic text,
  primary key (id_obra, codigo)
);

-- The work's cash flow by month (mes, its first day): tipo O the work's, C by chapter (cod_capitulo),
-- P projected.
create table if not exists flujos (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  tipo text not null, cod_capitulo text not null default '', mes date not null, valor numeric,
  primary key (id_obra, tipo, cod_capitulo, mes)
);

-- Each resource's total quantity in the work's budget, and its value.
create table if not exists cuantificacion_det (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  tipcom text, codcom text not null, cantidad numeric, valor numeric,
  primary key (id_obra, codcom)
);

-- A scenario: the work's activities as they stood when it was saved under its name.
create table if not exists actividades_escenarios (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  escenario text not null, cod_alterno text, cod_apu text, nom_actividad text, canana numeric,
  preana numeric, cosana numeric, codusu text
);

-- An audit of the work's budget: when, by whom, how many activities and their total cost.
create table if not exists actividades_auditoria (
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  fecha timestamp, codusu text, actividades integer, total numeric
);
