-- Chapters, fronts, unit-price analyses (APU) and their items: a work's rows.
create table if not exists capitulos (
  id_capitulo serial primary key,
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  cod_capitulo text not null, nom_capitulo text, tipo text, codusu text,
  unique (id_obra, cod_capitulo)
);

create table if not exists frentes (
  id_frente serial primary key,
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  cod_frente text not null, nom_frente text, canfre numeric, canfre2 numeric, canfre3 numeric,
  area numeric, area2 numeric, area3 numeric, codusu text,
  unique (id_obra, cod_frente)
);

-- An APU keeps its chapter's code next to id_capitulo; marana marks it for the bulk jobs; preana is
-- the sum of its items' coscom; premat, premob, preequ, pretra and prevar are its subtotals by
-- component type (Subtotales).
create table if not exists apus (
  id_apu serial primary key,
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  id_capitulo integer references capitulos on delete set null,
  cod_apu text not null, cod_capitulo text, tipo text, nom_apu text, nom_largo_apu text, und_apu text,
  agrupador text, preana numeric not null default 0, adirecto boolean, inactiva boolean,
  descriptor text, grafico text, archivo text, marana boolean not null default false,
  premat numeric, premob numeric, preequ numeric, pretra numeric, prevar numeric, codusu text,
  unique (id_obra, cod_apu)
);

-- An item's component: tipcom A a sub-analysis (codcom is another APU's cod_apu), otherwise the
-- work's resource of code codcom.
create table if not exists apu_items (
  id_apu_item serial primary key,
  id_emp integer not null references empresas on delete cascade,
  id_obra integer not null references centros on delete cascade,
  id_apu integer not null references apus on delete cascade,
  cod_apu text, tipcom text, codcom text, tippor text, porapl numeric, cancom numeric, rendim numeric,
  prebas numeric, preuni numeric, coscom numeric, distra numeric, codusu text, fecact timestamp,
  unique (id_apu, tipcom, codcom)
);
