set search_path = proc, public;

-- The APU id_apu, or when id_apu is 0 or empty the one of code cod_apu, of the work
create function spo_apu_buscar(id_apu text, cod_apu text, id_obra integer, id_emp integer) returns integer as $$
#variable_conflict use_variable
declare
  n integer := coalesce(nullif(trim(id_apu), ''), '0')::integer;
begin
  return (select a.id_apu from apus a where a.id_obra = id_obra and a.id_emp = id_emp
    and (case when n = 0 then a.cod_apu = cod_apu else a.id_apu = n end));
end $$ language plpgsql;

-- An item's cost by its type, as Apu_Items.Post computes it: A, E and O quantity x price (over the
-- yield when there is one), T quantity x price x distance, H (tools) nothing here (spo_apu_recalcular
-- costs it over labour), the rest (materials) quantity x price
create function spo_apu_item_costo(tipcom text, cancom numeric, rendim numeric, prebas numeric,
  distra numeric) returns numeric as $$
#variable_conflict use_variable
begin
  return trim_scale(case when tipcom in ('A', 'E', 'O') then coalesce(prebas, 0)
      * case when rendim > 0 then coalesce(cancom, 0) / rendim else coalesce(cancom, 0) end
    when tipcom = 'T' then coalesce(cancom, 0) * coalesce(prebas, 0) * coalesce(distra, 0)
    when tipcom = 'H' then 0
    else coalesce(cancom, 0) * coalesce(prebas, 0) end);
end $$ language plpgsql;

-- Each tools item (H) of APU apu costs porapl/100 of the APU's labour (the coscom of its O items),
-- whatever its tippor; then the APU's preana is the sum of its items' coscom
create function spo_apu_recalcular(apu integer) returns void as $$
#variable_conflict use_variable
begin
  update apu_items i set coscom = trim_scale(coalesce(i.porapl, 0) / 100
    * (select coalesce(sum(o.coscom), 0) from apu_items o where o.id_apu = apu and o.tipcom = 'O'))
  where i.id_apu = apu and i.tipcom = 'H';
  update apus a set preana = (select trim_scale(coalesce(sum(i.coscom), 0)) from apu_items i where i.id_apu = apu)
  where a.id_apu = apu;
end $$ language plpgsql;

-- Carries APU apu's price into the items (type A, codcom its code) of the work's APUs that use it,
-- recomputes those and carries theirs on, up to the last level; visto, the APUs below, stops a cycle
create function spo_apu_subir(apu integer, visto integer[]) returns void as $$
#variable_conflict use_variable
declare
  u integer;
begin
  for u in update apu_items i set prebas = a.preana, preuni = a.preana,
      coscom = spo_apu_item_costo('A', i.cancom, i.rendim, a.preana, i.distra)
    from apus a where a.id_apu = apu and i.id_obra = a.id_obra and i.tipcom = 'A' and i.codcom = a.cod_apu
      and i.id_apu <> all (visto || apu)
    returning i.id_apu
  loop
    perform spo_apu_recalcular(u);
    perform spo_apu_subir(u, visto || apu);
  end loop;
end $$ language plpgsql;

-- Copies APUs ids with their items into work destino, unless it has their code, each into destino's
-- chapter of code capitulo (null: its own chapter's code); that chapter and the resources that the
-- items use come along from the APU's work when destino lacks them. codusu null keeps each one's.
-- Answers how many APUs were copied
create function spo_apus_copia(ids integer[], destino integer, capitulo text, codusu text) returns integer as $$
#variable_conflict use_variable
declare
  n integer;
begin
  perform spo_recursos_copia(array(select r.id_recurso from apu_items i join recursos r on r.id_obra = i.id_obra
    and r.cod_recurso = i.codcom where i.id_apu = any (ids) and i.tipcom <> 'A'), destino, codusu, '');
  insert into capitulos (id_emp, id_obra, cod_capitulo, nom_capitulo, tipo, codusu)
  select distinct on (c.cod_capitulo) d.id_emp, d.id_obra, c.cod_capitulo, c.nom_capitulo, c.tipo,
    coalesce(codusu, c.codusu)
  from apus a join capitulos c on c.id_obra = a.id_obra and c.cod_capitulo = coalesce(capitulo, a.cod_capitulo)
    join centros d on d.id_obra = destino
  where a.id_apu = any (ids) order by c.cod_capitulo
  on conflict do nothing;
  with nuevos as (
    insert into apus (id_emp, id_obra, id_capitulo, cod_apu, cod_capitulo, tipo, nom_apu, nom_largo_apu,
      und_apu, agrupador, preana, adirecto, inactiva, descriptor, grafico, archivo, premat, premob,
      preequ, pretra, prevar, codusu)
    select d.id_emp, d.id_obra, c.id_capitulo, a.cod_apu, coalesce(capitulo, a.cod_capitulo), a.tipo, a.nom_apu,
      a.nom_largo_apu, a.und_apu, a.agrupador, a.preana, a.adirecto, a.inactiva, a.descriptor, a.grafico,
      a.archivo, a.premat, a.premob, a.preequ, a.pretra, a.prevar, coalesce(codusu, a.codusu)
    from apus a join centros d on d.id_obra = destino
      left join capitulos c on c.id_obra = destino and c.cod_capitulo = coalesce(capitulo, a.cod_capitulo)
    where a.id_apu = any (ids) order by a.id_apu
    on conflict do nothing
    returning apus.id_apu, apus.id_obra, apus.id_emp, apus.cod_apu
  ), items as (
    insert into apu_items (id_emp, id_obra, id_apu, cod_apu, tipcom, codcom, tippor, porapl, cancom, rendim,
      prebas, preuni, coscom, distra, codusu, fecact)
    select n.id_emp, n.id_obra, n.id_apu, n.cod_apu, i.tipcom, i.codcom, i.tippor, i.porapl, i.cancom,
      i.rendim, i.prebas, i.preuni, i.coscom, i.distra, coalesce(codusu, i.codusu), i.fecact
    from nuevos n join apus a on a.id_apu = any (ids) and a.cod_apu = n.cod_apu
      join apu_items i on i.id_apu = a.id_apu
  )
  select count(*) into n from nuevos;
  return n;
end $$ language plpgsql;

create function proc_spo_apus_consulta(id_obra integer, id_emp integer) returns setof apus as $$
#variable_conflict use_variable
begin
  return query select * from apus a where a.id_obra = id_obra and a.id_emp = id_emp order by a.cod_apu;
end $$ language plpgsql;

create function proc_spo_apus_consulta_apu(cod_apu text, id_obra integer, id_emp integer) returns setof apus as $$
#variable_conflict use_variable
begin
  return query select * from apus a where a.id_obra = id_obra and a.id_emp = id_emp and a.cod_apu = cod_apu;
end $$ language plpgsql;

-- opcion 1: the work's marked APUs; any other: all of them
create function proc_spo_apus_consultas(opcion text, id_obra integer, id_emp integer) returns setof apus as $$
#variable_conflict use_variable
begin
  return query select * from apus a
    where a.id_obra = id_obra and a.id_emp = id_emp and (opcion is distinct from '1' or a.marana)
    order by a.cod_apu;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new APU's code exists in the work, or an edit would take another's.
-- Its chapter is id_capitulo, or when that is 0 the work's chapter of code cod_capitulo; an edited
-- APU with items keeps the sum of their coscom as preana
create function proc_spo_apus_actualizar(cod_apu text, tipo text, nom_apu text, nom_largo_apu text,
  und_apu text, agrupador text, preana numeric, adirecto boolean, inactiva boolean, codusu text,
  id_apu integer, id_capitulo integer, id_obra integer, id_emp integer, cod_capitulo text,
  out retorno integer) as $$
#variable_conflict use_variable
declare
  cap capitulos;
begin
  select * into cap from capitulos c where c.id_obra = id_obra
    and (case when coalesce(id_capitulo, 0) = 0 then c.cod_capitulo = cod_capitulo else c.id_capitulo = id_capitulo end);
  if id_apu = 0 then
    insert into apus (cod_apu, tipo, nom_apu, nom_largo_apu, und_apu, agrupador, preana, adirecto, inactiva,
      codusu, id_capitulo, cod_capitulo, id_obra, id_emp)
    values (cod_apu, tipo, nom_apu, nom_largo_apu, und_apu, agrupador, coalesce(preana, 0), adirecto, inactiva,
      codusu, cap.id_capitulo, coalesce(cap.cod_capitulo, cod_capitulo), id_obra, id_emp)
    on conflict do nothing;
  else
    update apus a set cod_apu = cod_apu, tipo = tipo, nom_apu = nom_apu, nom_largo_apu = nom_largo_apu,
      und_apu = und_apu, agrupador = agrupador, adirecto = adirecto, inactiva = inactiva, codusu = codusu,
      preana = coalesce((select sum(i.coscom) from apu_items i where i.id_apu = a.id_apu), preana, 0),
      id_capitulo = cap.id_capitulo, cod_capitulo = coalesce(cap.cod_capitulo, cod_capitulo)
    where a.id_apu = id_apu and a.id_obra = id_obra and a.id_emp = id_emp
      and not exists (select 1 from apus o where o.id_obra = id_obra and o.cod_apu = cod_apu and o.id_apu <> id_apu);
  end if;
  retorno := case when found then 1 else 0 end;
  update apu_items i set cod_apu = cod_apu where retorno = 1 and i.id_apu = id_apu;
end $$ language plpgsql;

-- opcion 2: every marked APU of the work takes grouping agrupador; any other (the import sends 9):
-- the APU of code cod_apu
create function proc_spo_apus_agrupadores(agrupador text, cod_apu text, opcion text, id_obra integer,
  id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update apus a set agrupador = agrupador
  where a.id_obra = id_obra and a.id_emp = id_emp and (case when opcion = '2' then a.marana else a.cod_apu = cod_apu end);
end $$ language plpgsql;

-- copies APU id_apu with its items as cod_apuDest into chapter id_capitulo (0: the APU's own), under
-- the names, unit and grouping given (empty: the APU's own); porcentaje, which the controller sends
-- empty, would raise the items' prices by that percent. retorno: 1 when made; 0 when there is no APU
-- id_apu or the work has code cod_apuDest
create function proc_spo_apus_clonar(id_apu integer, id_capitulo integer, cod_apuDest text, nom_apu text,
  nom_largo_apu text, und_apu text, agrupador text, porcentaje numeric, codusu text, id_obra integer,
  id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
declare
  n integer;
  f numeric := trim_scale(1 + coalesce(porcentaje, 0) / 100);
begin
  insert into apus (id_emp, id_obra, id_capitulo, cod_apu, cod_capitulo, tipo, nom_apu, nom_largo_apu, und_apu,
    agrupador, preana, adirecto, inactiva, descriptor, grafico, archivo, codusu)
  select a.id_emp, a.id_obra, coalesce(c.id_capitulo, a.id_capitulo), cod_apuDest,
    case when c.id_capitulo is null then a.cod_capitulo else c.cod_capitulo end, a.tipo,
    coalesce(nullif(nom_apu, ''), a.nom_apu), coalesce(nullif(nom_largo_apu, ''), nullif(nom_apu, ''), a.nom_largo_apu),
    coalesce(nullif(und_apu, ''), a.und_apu), coalesce(nullif(agrupador, ''), a.agrupador), a.preana,
    a.adirecto, a.inactiva, a.descriptor, a.grafico, a.archivo, codusu
  from apus a left join capitulos c on c.id_capitulo = id_capitulo and c.id_obra = a.id_obra
  where a.id_apu = id_apu and a.id_obra = id_obra and a.id_emp = id_emp
  on conflict do nothing
  returning apus.id_apu into n;
  retorno := case when n is null then 0 else 1 end;
  insert into apu_items (id_emp, id_obra, id_apu, cod_apu, tipcom, codcom, tippor, porapl, cancom, rendim,
    prebas, preuni, coscom, distra, codusu, fecact)
  select i.id_emp, i.id_obra, n, cod_apuDest, i.tipcom, i.codcom, i.tippor, i.porapl, i.cancom, i.rendim,
    trim_scale(i.prebas * f), trim_scale(i.preuni * f), spo_apu_item_costo(i.tipcom, i.cancom, i.rendim, i.prebas * f, i.distra),
    i.distra, codusu, now()
  from apu_items i where n is not null and i.id_apu = id_apu;
  perform spo_apu_recalcular(n);
end $$ language plpgsql;

-- retorno: 1 when saved, 0 when there is no such APU
create function proc_spo_apus_descriptor(descriptor text, grafico text, archivo text, id_apu integer,
  id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  update apus a set descriptor = descriptor, grafico = grafico, archivo = archivo
  where a.id_apu = id_apu and a.id_obra = id_obra and a.id_emp = id_emp;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- validar 1: refused while an item of the work uses the APU as a sub-analysis (type A) or an activity
-- uses it; otherwise its activities go with it. retorno: 1 when deleted, 0 otherwise
create function proc_spo_apus_eliminar(id_apu integer, id_obra integer, id_emp integer, validar integer,
  out retorno integer) as $$
#variable_conflict use_variable
begin
  delete from apus a where a.id_apu = id_apu and a.id_obra = id_obra and a.id_emp = id_emp
    and (validar is distinct from 1 or not exists (select 1 from apu_items i
      where i.id_obra = a.id_obra and i.tipcom = 'A' and i.codcom = a.cod_apu)
      and not exists (select 1 from actividades t where t.id_apu = a.id_apu));
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- deletes the work's APUs that no item of the work uses as a sub-analysis and no activity uses
create function proc_spo_apus_eliminarSinUso(id_obra integer, id_emp integer, codusu text) returns void as $$
#variable_conflict use_variable
begin
  delete from apus a where a.id_obra = id_obra and a.id_emp = id_emp
    and not exists (select 1 from apu_items i where i.id_obra = a.id_obra and i.tipcom = 'A' and i.codcom = a.cod_apu)
    and not exists (select 1 from actividades t where t.id_apu = a.id_apu);
end $$ language plpgsql;

-- marks (marca true) or unmarks, opcion 1: the APU id_apu; 2: all of the work's; 3: those whose codes
-- valores lists, comma-separated
create function proc_spo_apus_marcar(marca boolean, opcion text, valores text, id_apu text, id_obra integer,
  id_emp integer) returns void as $$
#variable_conflict use_variable
declare
  uno integer := spo_apu_buscar(id_apu, null, id_obra, id_emp);
begin
  update apus a set marana = marca
  where a.id_obra = id_obra and a.id_emp = id_emp and case opcion
    when '1' then a.id_apu = uno
    when '2' then true
    when '3' then a.cod_apu = any (array(select trim(v) from unnest(string_to_array(valores, ',')) v))
    else false end;
end $$ language plpgsql;

-- The APU's (id_apu, or cod_apu in the work when id_apu is 0) items take prebas and preuni from the
-- work's resource of their code, and their cost by type; opc 0 (what the controller sends) leaves labour
-- (O) out, any other takes it too; sub-analyses and tools are no resources. Then the APU's price
create function proc_spo_apus_precios(opc text, cod_apu text, id_apu text, id_obra integer, id_emp integer)
returns void as $$
#variable_conflict use_variable
declare
  a integer := spo_apu_buscar(id_apu, cod_apu, id_obra, id_emp);
begin
  update apu_items i set prebas = r.prebas, preuni = r.preuni,
    coscom = spo_apu_item_costo(i.tipcom, i.cancom, i.rendim, r.prebas, i.distra)
  from recursos r
  where i.id_apu = a and r.id_obra = i.id_obra and r.cod_recurso = i.codcom and i.tipcom not in ('A', 'H')
    and (opc is distinct from '0' or i.tipcom <> 'O');
  perform spo_apu_recalcular(a);
end $$ language plpgsql;

-- carries the APU's (id_apu, or cod_apu in the work when id_apu is 0) price into the APUs that use it
-- as a sub-analysis, up to the last level. retorno: its price
create function proc_spo_apus_subanalisis(cod_apu text, id_apu text, id_obra integer, id_emp integer,
  out retorno numeric) as $$
#variable_conflict use_variable
declare
  a integer := spo_apu_buscar(id_apu, cod_apu, id_obra, id_emp);
begin
  perform spo_apu_subir(a, '{}');
  retorno := coalesce((select p.preana from apus p where p.id_apu = a), 0);
end $$ language plpgsql;

-- copies the APU (id_apu, or cod_apu when id_apu is 0) of work id_obra with its items into work
-- id_obraDestino of the company, as spo_apus_copia does, into its chapter of code cod_capitulo (empty:
-- the APU's own). retorno: 1; 0 when nothing was copied (no such APU, or the work has its code)
create function proc_spo_apus_copiar(cod_apu text, cod_capitulo text, id_apu text, id_obra integer,
  id_obraDestino integer, id_emp integer, codusu text, out retorno integer) as $$
#variable_conflict use_variable
declare
  a integer := spo_apu_buscar(id_apu, cod_apu, id_obra, id_emp);
begin
  retorno := spo_apus_copia(array(select a from centros d where d.id_obra = id_obraDestino and d.id_emp = id_emp),
    id_obraDestino, nullif(trim(cod_capitulo), ''), codusu);
end $$ language plpgsql;

-- the same copy into work id_obraDest of company id_empDest
create function proc_spo_apus_copiarTodo(cod_apu text, cod_capitulo text, id_apu text, id_obra integer,
  id_obraDest integer, id_emp integer, id_empDest integer, codusu text, out retorno integer) as $$
#variable_conflict use_variable
declare
  a integer := spo_apu_buscar(id_apu, cod_apu, id_obra, id_emp);
begin
  retorno := spo_apus_copia(array(select a from centros d where d.id_obra = id_obraDest and d.id_emp = id_empDest),
    id_obraDest, nullif(trim(cod_capitulo), ''), codusu);
end $$ language plpgsql;

-- copies work id_obra's marked APUs (only those of grouping agrupa when it is not empty) with their
-- items into work id_obraDest of the company, as spo_apus_copia does
create function proc_spo_apus_copiarMarcados(agrupa text, id_obra integer, id_obraDest integer,
  id_emp integer, codusu text) returns void as $$
#variable_conflict use_variable
begin
  perform spo_apus_copia(array(select a.id_apu from apus a join centros d on d.id_obra = id_obraDest
      and d.id_emp = id_emp where a.id_obra = id_obra and a.id_emp = id_emp and a.marana
      and (coalesce(agrupa, '') = '' or a.agrupador = agrupa)), id_obraDest, null, codusu);
end $$ language plpgsql;

-- the sub-analyses still missing in work id_obraDest (of the company): the APUs of work id_obra whose
-- code an item of type A in id_obraDest names and that id_obraDest lacks
create function proc_spo_apus_select_subanalisis(id_obra integer, id_obraDest integer, id_emp integer)
returns table (id_apu integer, codcom text, cod_capitulo text) as $$
#variable_conflict use_variable
begin
  return query select distinct o.id_apu, o.cod_apu, o.cod_capitulo
    from apu_items i join centros d on d.id_obra = i.id_obra and d.id_emp = id_emp
      join apus o on o.id_obra = id_obra and o.id_emp = id_emp and o.cod_apu = i.codcom
    where i.id_obra = id_obraDest and i.tipcom = 'A'
      and not exists (select 1 from apus x where x.id_obra = id_obraDest and x.cod_apu = i.codcom);
end $$ language plpgsql;

-- each APU of the work gets its subtotals by component type: premob labour (O), preequ equipment and
-- tools (E, H), pretra transport (T), prevar sub-analyses (A), premat the rest (materials)
create function proc_spo_apus_subtotales(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update apus a set (premat, premob, preequ, pretra, prevar) = (select
      coalesce(sum(i.coscom) filter (where coalesce(i.tipcom, '') not in ('O', 'E', 'H', 'T', 'A')), 0),
      coalesce(sum(i.coscom) filter (where i.tipcom = 'O'), 0),
      coalesce(sum(i.coscom) filter (where i.tipcom in ('E', 'H')), 0),
      coalesce(sum(i.coscom) filter (where i.tipcom = 'T'), 0),
      coalesce(sum(i.coscom) filter (where i.tipcom = 'A'), 0)
    from apu_items i where i.id_apu = a.id_apu)
  where a.id_obra = id_obra and a.id_emp = id_emp;
end $$ language plpgsql;
