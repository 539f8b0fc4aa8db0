set search_path = proc, public;

-- Copies activities ids into work destino (their own or another of the company), each into chapter
-- capitulo and front frente when given, otherwise into destino's chapter and front of its own one's
-- code, on destino's APU of its APU's code (not copied when destino lacks it), under alterno when
-- given; codusu null keeps each one's. Answers the new ids
create function spo_actividades_copia(ids integer[], destino integer, capitulo integer, frente integer,
  alterno text, codusu text) returns integer[] as $$
#variable_conflict use_variable
declare
  r integer[];
begin
  with n as (
    insert into actividades (id_emp, id_obra, id_apu, id_capitulo, id_frente, cod_alterno, nom_actividad,
      und_actividad, nom_largo_actividad, tipana, ordana, estado, auxiliar, conable, conable2, adirecto,
      state, autoriza, autoriza2, pausa, canana, aiualt, preana, cosana, descriptor, grafico, marana,
      aditivo, codusu)
    select d.id_emp, d.id_obra, b.id_apu, coalesce(capitulo, c2.id_capitulo), coalesce(frente, f2.id_frente),
      coalesce(alterno, t.cod_alterno), t.nom_actividad, t.und_actividad, t.nom_largo_actividad, t.tipana,
      t.ordana, t.estado, t.auxiliar, t.conable, t.conable2, t.adirecto, t.state, t.autoriza, t.autoriza2,
      t.pausa, t.canana, t.aiualt, t.preana, t.cosana, t.descriptor, t.grafico, t.marana, t.aditivo,
      coalesce(codusu, t.codusu)
    from actividades t join centros d on d.id_obra = destino join apus a on a.id_apu = t.id_apu
      join apus b on b.id_obra = destino and b.cod_apu = a.cod_apu
      left join capitulos c on c.id_capitulo = t.id_capitulo
      left join capitulos c2 on c2.id_obra = destino and c2.cod_capitulo = c.cod_capitulo
      left join frentes f on f.id_frente = t.id_frente
      left join frentes f2 on f2.id_obra = destino and f2.cod_frente = f.cod_frente
    where t.id_actividad = any (ids) order by t.id_actividad
    returning actividades.id_actividad
  )
  select array_agg(n.id_actividad) into r from n;
  return r;
end $$ language plpgsql;

-- The budget's rows that the work copy takes from work origen into work destino, when destino has no
-- activities yet (a company copy run again brings nothing twice): activities, start certificate, cash
-- flow, quantities' detail, scenarios and audit rows
create function spo_presupuesto_copiar(origen integer, destino integer) returns void as $$
#variable_conflict use_variable
begin
  if exists (select 1 from actividades x where x.id_obra = destino) then
    return;
  end if;
  perform spo_actividades_copia(array(select t.id_actividad from actividades t where t.id_obra = origen),
    destino, null, null, null, null);
  insert into actas_iniciacion (id_emp, id_obra, codigo, descripcion, fecini, fecfin, chkfecini, chkfecfin,
    duracion, responsable, avance, completado, observacion, sci, scc, sic)
  select d.id_emp, d.id_obra, l.codigo, l.descripcion, l.fecini, l.fecfin, l.chkfecini, l.chkfecfin,
    l.duracion, l.responsable, l.avance, l.completado, l.observacion, l.sci, l.scc, l.sic
  from actas_iniciacion l join centros d on d.id_obra = destino where l.id_obra = origen on conflict do nothing;
  insert into flujos (id_emp, id_obra, tipo, cod_capitulo, mes, valor)
  select d.id_emp, d.id_obra, x.tipo, x.cod_capitulo, x.mes, x.valor
  from flujos x join centros d on d.id_obra = destino where x.id_obra = origen on conflict do nothing;
  insert into cuantificacion_det (id_emp, id_obra, tipcom, codcom, cantidad, valor)
  select d.id_emp, d.id_obra, q.tipcom, q.codcom, q.cantidad, q.valor
  from cuantificacion_det q join centros d on d.id_obra = destino where q.id_obra = origen on conflict do nothing;
  insert into actividades_escenarios (id_emp, id_obra, escenario, cod_alterno, cod_apu, nom_actividad,
    canana, preana, cosana, codusu)
  select d.id_emp, d.id_obra, e.escenario, e.cod_alterno, e.cod_apu, e.nom_actividad, e.canana, e.preana,
    e.cosana, e.codusu
  from actividades_escenarios e join centros d on d.id_obra = destino where e.id_obra = origen;
  insert into actividades_auditoria (id_emp, id_obra, fecha, codusu, actividades, total)
  select d.id_emp, d.id_obra, u.fecha, u.codusu, u.actividades, u.total
  from actividades_auditoria u join centros d on d.id_obra = destino where u.id_obra = origen;
end $$ language plpgsql;

-- Whether the activity's line of the start certificate (codigo its cod_alterno) shows progress
create function spo_actividad_avanza(t actividades) returns boolean as $$
#variable_conflict use_variable
begin
  return exists (select 1 from actas_iniciacion l where l.id_obra = t.id_obra and l.codigo = t.cod_alterno
    and (l.avance > 0 or l.completado));
end $$ language plpgsql;

-- opcion 1: the work's marked activities; any other: all of them
create function proc_spo_actividades_consulta(id_obra integer, id_emp integer, opcion text)
returns setof actividades as $$
#variable_conflict use_variable
begin
  return query select * from actividades t
    where t.id_obra = id_obra and t.id_emp = id_emp and (opcion is distinct from '1' or t.marana)
    order by t.ordana, t.cod_alterno, t.id_actividad;
end $$ language plpgsql;

-- the work's activities, opc 1: of chapter code auxiliar; 2: of front code auxiliar; 3: of APU code
-- auxiliar; any other: all of them
create function proc_spo_actividades_consultas(opc text, auxiliar text, id_obra integer, id_emp integer)
returns setof actividades as $$
#variable_conflict use_variable
begin
  return query select t.* from actividades t join apus a on a.id_apu = t.id_apu
      left join capitulos c on c.id_capitulo = t.id_capitulo left join frentes f on f.id_frente = t.id_frente
    where t.id_obra = id_obra and t.id_emp = id_emp and case opc when '1' then c.cod_capitulo = auxiliar
      when '2' then f.cod_frente = auxiliar when '3' then a.cod_apu = auxiliar else true end
    order by t.ordana, t.cod_alterno, t.id_actividad;
end $$ language plpgsql;

-- The APU is id_apu, or when that is 0 the work's of code cod_apu; the chapter and front likewise (none
-- when not found); cosana is canana x preana; opcion (Opciones' flag name) chooses nothing here.
-- retorno: 1 when saved; 0 when there is no such APU, or no such activity to edit
create function proc_spo_actividades_actualizar(id_actividad integer, id_apu integer, id_capitulo integer,
  id_frente integer, id_obra integer, id_emp integer, cod_apu text, cod_alterno text, nom_actividad text,
  und_actividad text, nom_largo_actividad text, tipana text, ordana text, estado text, auxiliar text,
  conable boolean, conable2 boolean, adirecto boolean, state boolean, autoriza boolean, autoriza2 boolean,
  pausa boolean, canana numeric, aiualt numeric, preana numeric, cosana numeric, codusu text,
  cod_capitulo text, cod_frente text, opcion text, out retorno integer) as $$
#variable_conflict use_variable
declare
  a integer := spo_apu_buscar(id_apu::text, cod_apu, id_obra, id_emp);
  c integer := (select x.id_capitulo from capitulos x where x.id_obra = id_obra and case when id_capitulo = 0
    then x.cod_capitulo = cod_capitulo else x.id_capitulo = id_capitulo end);
  f integer := (select x.id_frente from frentes x where x.id_obra = id_obra and case when id_frente = 0
    then x.cod_frente = cod_frente else x.id_frente = id_frente end);
  q numeric := coalesce(canana, 0);
  p numeric := coalesce(preana, 0);
begin
  if a is null then
    retorno := 0;
    return;
  end if;
  if id_actividad = 0 then
    insert into actividades (id_emp, id_obra, id_apu, id_capitulo, id_frente, cod_alterno, nom_actividad,
      und_actividad, nom_largo_actividad, tipana, ordana, estado, auxiliar, conable, conable2, adirecto,
      state, autoriza, autoriza2, pausa, canana, aiualt, preana, cosana, codusu)
    values (id_emp, id_obra, a, c, f, cod_alterno, nom_actividad, und_actividad, nom_largo_actividad, tipana,
      ordana, estado, auxiliar, conable, conable2, adirecto, state, autoriza, autoriza2, pausa, q, aiualt,
      p, trim_scale(q * p), codusu);
  else
    update actividades t set id_apu = a, id_capitulo = c, id_frente = f, cod_alterno = cod_alterno,
      nom_actividad = nom_actividad, und_actividad = und_actividad, nom_largo_actividad = nom_largo_actividad,
      tipana = tipana, ordana = ordana, estado = estado, auxiliar = auxiliar, conable = conable,
      conable2 = conable2, adirecto = adirecto, state = state, autoriza = autoriza, autoriza2 = autoriza2,
      pausa = pausa, canana = q, aiualt = aiualt, preana = p, cosana = trim_scale(q * p), codusu = codusu
    where t.id_actividad = id_actividad and t.id_obra = id_obra and t.id_emp = id_emp;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- deletes the work's activity id_actividad, unless its line of the start certificate shows progress;
-- sw 1 or true: then its APU id_apu too, as Apu.Delete with validar 1 does (kept while an activity or an
-- item uses it). retorno: empty when deleted (the controller answers 1), 0 when not
create function proc_spo_actividades_eliminar(id_apu text, id_actividad text, id_obra integer,
  id_emp integer, sw text, out retorno integer) as $$
#variable_conflict use_variable
begin
  delete from actividades t where t.id_actividad = nullif(trim(id_actividad), '')::integer
    and t.id_obra = id_obra and t.id_emp = id_emp and not spo_actividad_avanza(t);
  if not found then
    retorno := 0;
  elsif lower(sw) in ('1', 'true') then
    perform proc_spo_apus_eliminar(nullif(trim(id_apu), '')::integer, id_obra, id_emp, 1);
  end if;
end $$ language plpgsql;

-- deletes the work's marked activities but those whose line of the start certificate shows progress;
-- msj names those kept by their alternate code, empty when all went
create function proc_spo_actividades_eliminarMarcadas(id_obra integer, id_emp integer, codusu text,
  out msj text) as $$
#variable_conflict use_variable
begin
  select string_agg(t.cod_alterno, ', ' order by t.cod_alterno) into msj from actividades t
  where t.id_obra = id_obra and t.id_emp = id_emp and t.marana and spo_actividad_avanza(t);
  delete from actividades t
  where t.id_obra = id_obra and t.id_emp = id_emp and t.marana and not spo_actividad_avanza(t);
  msj := case when msj is null then '' else 'No eliminadas, tienen avance: ' || msj end;
end $$ language plpgsql;

-- no alternate code of the work stays blank: a blank one takes its APU's code. msj: empty, as every
-- activity has an APU
create function proc_spo_actividades_generarAlternos(id_obra integer, id_emp integer, out msj text) as $$
#variable_conflict use_variable
begin
  update actividades t set cod_alterno = a.cod_apu from apus a
  where a.id_apu = t.id_apu and t.id_obra = id_obra and t.id_emp = id_emp and trim(coalesce(t.cod_alterno, '')) = '';
  msj := '';
end $$ language plpgsql;

-- the activity id_actividad (0: each of the work's) takes sw in the flag that opcion names (marana, the
-- mark; aditivo, adirecto, pausa, state, conable, conable2, autoriza, autoriza2), or valor when opcion
-- is estado
create function proc_spo_actividades_opciones(id_actividad integer, id_obra integer, id_emp integer,
  sw boolean, opcion text, valor text, codusu text) returns void as $$
#variable_conflict use_variable
begin
  update actividades t set marana = case when opcion = 'marana' then sw else t.marana end,
    aditivo = case when opcion = 'aditivo' then sw else t.aditivo end,
    adirecto = case when opcion = 'adirecto' then sw else t.adirecto end,
    pausa = case when opcion = 'pausa' then sw else t.pausa end,
    state = case when opcion = 'state' then sw else t.state end,
    conable = case when opcion = 'conable' then sw else t.conable end,
    conable2 = case when opcion = 'conable2' then sw else t.conable2 end,
    autoriza = case when opcion = 'autoriza' then sw else t.autoriza end,
    autoriza2 = case when opcion = 'autoriza2' then sw else t.autoriza2 end,
    estado = case when opcion = 'estado' then valor else t.estado end
  where t.id_obra = id_obra and t.id_emp = id_emp and (id_actividad = 0 or t.id_actividad = id_actividad);
end $$ language plpgsql;

create function proc_spo_actividades_descriptor(descriptor text, grafico text, id_actividad integer,
  id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update actividades t set descriptor = descriptor, grafico = grafico
  where t.id_actividad = id_actividad and t.id_obra = id_obra and t.id_emp = id_emp;
end $$ language plpgsql;

-- copies the activity under cod_alterno into chapter id_capitulo and front id_frente of the work (0:
-- its own). retorno: the new id; 0 when there is no activity id_actividad
create function proc_spo_actividades_clonar(id_actividad integer, cod_alterno text, id_capitulo integer,
  id_frente integer, id_obra integer, id_emp integer, codusu text, out retorno integer) as $$
#variable_conflict use_variable
begin
  retorno := coalesce((spo_actividades_copia(array(select t.id_actividad from actividades t
    where t.id_actividad = id_actividad and t.id_obra = id_obra and t.id_emp = id_emp), id_obra,
    nullif(id_capitulo, 0), nullif(id_frente, 0), cod_alterno, codusu))[1], 0);
end $$ language plpgsql;

-- saves the work's activities as scenario escenario, in place of one saved before under that name
create function proc_spo_actividades_escenarios(escenario text, id_obra integer, id_emp integer,
  codusu text) returns void as $$
#variable_conflict use_variable
begin
  delete from actividades_escenarios e where e.id_obra = id_obra and e.id_emp = id_emp and e.escenario = escenario;
  insert into actividades_escenarios (id_emp, id_obra, escenario, cod_alterno, cod_apu, nom_actividad,
    canana, preana, cosana, codusu)
  select t.id_emp, t.id_obra, escenario, t.cod_alterno, a.cod_apu, t.nom_actividad, t.canana, t.preana,
    t.cosana, codusu
  from actividades t join apus a on a.id_apu = t.id_apu where t.id_obra = id_obra and t.id_emp = id_emp;
end $$ language plpgsql;

-- an audit row: the date, the user, how many activities the work's budget has and their total cost
create function proc_spo_actividades_auditoria(fecha timestamp, codusu text, id_obra integer,
  id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  insert into actividades_auditoria (id_emp, id_obra, fecha, codusu, actividades, total)
  select c.id_emp, c.id_obra, fecha, codusu, count(t.id_actividad), coalesce(sum(t.cosana), 0)
  from centros c left join actividades t on t.id_obra = c.id_obra
  where c.id_obra = id_obra and c.id_emp = id_emp group by c.id_emp, c.id_obra;
end $$ language plpgsql;

-- the number for a field as it is typed: opcion 1 the id of the work's APU of code auxiliar, 2 of its
-- chapter, 3 of its front (0: none); any other: how many of its activities have alternate code auxiliar
create function proc_spo_actividades_consulta_campo(opcion text, auxiliar text, id_obra integer,
  id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  retorno := coalesce(case opcion
    when '1' then (select a.id_apu from apus a where a.id_obra = id_obra and a.id_emp = id_emp and a.cod_apu = auxiliar)
    when '2' then (select c.id_capitulo from capitulos c where c.id_obra = id_obra and c.id_emp = id_emp
      and c.cod_capitulo = auxiliar)
    when '3' then (select f.id_frente from frentes f where f.id_obra = id_obra and f.id_emp = id_emp
      and f.cod_frente = auxiliar)
    else (select count(*) from actividades t where t.id_obra = id_obra and t.id_emp = id_emp
      and t.cod_alterno = auxiliar)::integer end, 0);
end $$ language plpgsql;

-- The associated work is the company's work whose code work id_obraD's obrasoc holds: its activities
-- come into id_obraD with the chapters, fronts and APUs (as spo_apus_copia) whose code id_obraD lacks.
-- msj: how many activities came (each run brings them again)
create function proc_spo_actividades_importarObraAsociada(codusu text, id_obraD integer, id_emp integer,
  out msj integer) as $$
#variable_conflict use_variable
declare
  o integer := (select s.id_obra from centros d join centros s on s.id_emp = d.id_emp and s.cod_obra = d.obrasoc
    where d.id_obra = id_obraD and d.id_emp = id_emp and s.id_obra <> d.id_obra);
begin
  insert into capitulos (id_emp, id_obra, cod_capitulo, nom_capitulo, tipo, codusu)
  select d.id_emp, d.id_obra, c.cod_capitulo, c.nom_capitulo, c.tipo, codusu
  from capitulos c join centros d on d.id_obra = id_obraD where c.id_obra = o order by c.cod_capitulo
  on conflict do nothing;
  insert into frentes (id_emp, id_obra, cod_frente, nom_frente, canfre, canfre2, canfre3, area, area2, area3, codusu)
  select d.id_emp, d.id_obra, f.cod_frente, f.nom_frente, f.canfre, f.canfre2, f.canfre3, f.area, f.area2,
    f.area3, codusu
  from frentes f join centros d on d.id_obra = id_obraD where f.id_obra = o order by f.cod_frente
  on conflict do nothing;
  perform spo_apus_copia(array(select a.id_apu from apus a where a.id_obra = o), id_obraD, null, codusu);
  msj := coalesce(cardinality(spo_actividades_copia(array(select t.id_actividad from actividades t
    where t.id_obra = o), id_obraD, null, null, null, codusu)), 0);
end $$ language plpgsql;
