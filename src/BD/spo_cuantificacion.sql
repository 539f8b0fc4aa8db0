set search_path = proc, public;

-- the work's bill of quantities: each activity with its chapter, front and APU, by chapter, front and
-- alternate code
create function proc_spo_cuantificacion_consulta(id_obra integer, id_emp integer) returns table (
  id_actividad integer, cod_capitulo text, nom_capitulo text, cod_frente text, nom_frente text,
  cod_alterno text, cod_apu text, nom_actividad text, und_actividad text, canana numeric, preana numeric,
  cosana numeric) as $$
#variable_conflict use_variable
begin
  return query select t.id_actividad, c.cod_capitulo, c.nom_capitulo, f.cod_frente, f.nom_frente,
      t.cod_alterno, a.cod_apu, t.nom_actividad, t.und_actividad, t.canana, t.preana, t.cosana
    from actividades t join apus a on a.id_apu = t.id_apu left join capitulos c on c.id_capitulo = t.id_capitulo
      left join frentes f on f.id_frente = t.id_frente
    where t.id_obra = id_obra and t.id_emp = id_emp
    order by c.cod_capitulo, f.cod_frente, t.cod_alterno, t.id_actividad;
end $$ language plpgsql;

-- each activity of the work takes its APU's price as preana, and cosana is canana x preana. An APU's
-- price change reaches the activities only through here (as Apu_Items.Herramienta calls it)
create function proc_spo_cuantificacion_precios(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update actividades t set preana = a.preana, cosana = trim_scale(t.canana * a.preana)
  from apus a where a.id_apu = t.id_apu and t.id_obra = id_obra and t.id_emp = id_emp;
end $$ language plpgsql;

-- first each APU of the work takes its resources' prices, labour too (proc_spo_apus_precios with opc 1),
-- carried up into the APUs that use it; then the activities as proc_spo_cuantificacion_precios
create function proc_spo_cuantificacion_precios2(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
declare
  a integer;
begin
  for a in select p.id_apu from apus p where p.id_obra = id_obra and p.id_emp = id_emp loop
    perform proc_spo_apus_precios('1', null, a::text, id_obra, id_emp);
    perform proc_spo_apus_subanalisis(null, a::text, id_obra, id_emp);
  end loop;
  perform proc_spo_cuantificacion_precios(id_obra, id_emp);
end $$ language plpgsql;

-- each resource's total quantity in the work's budget: for each activity, canana x the resource's
-- quantity in its APU (its cost at price 1: over the yield, by the distance), through its sub-analyses;
-- valor the same at the items' prebas. Tools (H) are no resource
create function proc_spo_cuantificacion_det(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  delete from cuantificacion_det q where q.id_obra = id_obra and q.id_emp = id_emp;
  with recursive r (id_apu, factor, nivel) as (
    select t.id_apu, t.canana, 1 from actividades t where t.id_obra = id_obra and t.id_emp = id_emp
    union all
    select s.id_apu, r.factor * spo_apu_item_costo('A', i.cancom, i.rendim, 1, i.distra), r.nivel + 1
    from r join apu_items i on i.id_apu = r.id_apu and i.tipcom = 'A'
      join apus s on s.id_obra = id_obra and s.cod_apu = i.codcom
    where r.nivel < 20
  )
  insert into cuantificacion_det (id_emp, id_obra, tipcom, codcom, cantidad, valor)
  select id_emp, id_obra, min(i.tipcom), i.codcom,
    trim_scale(sum(r.factor * spo_apu_item_costo(i.tipcom, i.cancom, i.rendim, 1, i.distra))),
    trim_scale(sum(r.factor * spo_apu_item_costo(i.tipcom, i.cancom, i.rendim, i.prebas, i.distra)))
  from r join apu_items i on i.id_apu = r.id_apu and i.tipcom not in ('A', 'H')
  group by i.codcom;
end $$ language plpgsql;

-- activity item's (its id) analysis: its APU's items, with cantidad, the quantity (as the detail counts
-- it), and costo, for the activity's canana
create function proc_spo_cuantificacion_analisis(item text, id_obra integer, id_emp integer)
returns table (tipcom text, codcom text, cancom numeric, rendim numeric, prebas numeric, coscom numeric,
  cantidad numeric, costo numeric) as $$
#variable_conflict use_variable
begin
  return query select i.tipcom, i.codcom, i.cancom, i.rendim, i.prebas, i.coscom,
      trim_scale(t.canana * spo_apu_item_costo(i.tipcom, i.cancom, i.rendim, 1, i.distra)),
      trim_scale(t.canana * i.coscom)
    from actividades t join apu_items i on i.id_apu = t.id_apu
    where t.id_actividad = nullif(trim(item), '')::integer and t.id_obra = id_obra and t.id_emp = id_emp
    order by i.tipcom, i.codcom;
end $$ language plpgsql;
