set search_path = proc, public;

-- the items of APU id_apu by type and code, or when id_actividad names an activity, of its APU; opcion
-- chooses nothing
create function proc_spo_apu_items_consulta(id_apu integer, id_actividad integer, id_obra integer,
  id_emp integer, opcion text) returns setof apu_items as $$
#variable_conflict use_variable
begin
  return query select * from apu_items i where i.id_obra = id_obra and i.id_emp = id_emp
    and i.id_apu = coalesce((select t.id_apu from actividades t where t.id_actividad = id_actividad), id_apu)
    order by i.tipcom, i.codcom;
end $$ language plpgsql;

-- the items of the company's base APU (centro "000") of the code of APU id_apu; opcion 1: only those
-- whose component (a resource, or an APU for type A) work id_obra lacks
create function proc_spo_apu_items_selectBD(id_apu integer, id_obra integer, id_emp integer, opcion integer)
returns setof apu_items as $$
#variable_conflict use_variable
begin
  return query select i.* from apus p join apus b on b.cod_apu = p.cod_apu
      join centros c on c.id_obra = b.id_obra and c.id_emp = id_emp and c.cod_obra = '000'
      join apu_items i on i.id_apu = b.id_apu
    where p.id_apu = id_apu and p.id_emp = id_emp
      and (opcion is distinct from 1 or not exists (select 1 from recursos r where r.id_obra = id_obra
        and r.cod_recurso = i.codcom and i.tipcom <> 'A') and not exists (select 1 from apus x
        where x.id_obra = id_obra and x.cod_apu = i.codcom and i.tipcom = 'A'))
    order by i.tipcom, i.codcom;
end $$ language plpgsql;

-- opcion 1: the items of the work's marked APUs; any other: all of the work's items
create function proc_spo_apu_items_consultas(opcion text, id_obra integer, id_emp integer)
returns setof apu_items as $$
#variable_conflict use_variable
begin
  return query select i.* from apu_items i join apus a on a.id_apu = i.id_apu
    where i.id_obra = id_obra and i.id_emp = id_emp and (opcion is distinct from '1' or a.marana)
    order by i.cod_apu, i.tipcom, i.codcom;
end $$ language plpgsql;

-- saves the item, with the coscom that the controller computed, in APU id_apu (or cod_apu in the work
-- when id_apu is 0), then costs the APU's tools and its price (spo_apu_recalcular); id_obraO is the
-- controller's, which copies a sub-analysis first. retorno: 1 when saved; 0 when there is no such APU
-- or a new item's type and code are in the APU already
create function proc_spo_apu_items_actualizar(id_apu_item integer, id_apu integer, id_obra integer,
  id_emp integer, tipcom text, codcom text, cod_apu text, tippor text, porapl numeric, cancom numeric,
  rendim numeric, prebas numeric, preuni numeric, coscom numeric, distra numeric, codusu text,
  fecact timestamp, id_obraO integer, out retorno integer) as $$
#variable_conflict use_variable
declare
  a apus;
begin
  select * into a from apus p where p.id_apu = spo_apu_buscar(id_apu::text, cod_apu, id_obra, id_emp);
  if a.id_apu is null then
    retorno := 0;
    return;
  end if;
  if id_apu_item = 0 then
    insert into apu_items (id_apu, id_obra, id_emp, cod_apu, tipcom, codcom, tippor, porapl, cancom, rendim,
      prebas, preuni, coscom, distra, codusu, fecact)
    values (a.id_apu, a.id_obra, a.id_emp, a.cod_apu, tipcom, codcom, tippor, porapl, cancom, rendim,
      prebas, preuni, coscom, distra, codusu, fecact)
    on conflict do nothing;
  else
    update apu_items i set tipcom = tipcom, codcom = codcom, tippor = tippor, porapl = porapl, cancom = cancom,
      rendim = rendim, prebas = prebas, preuni = preuni, coscom = coscom, distra = distra, codusu = codusu,
      fecact = fecact
    where i.id_apu_item = id_apu_item and i.id_apu = a.id_apu;
  end if;
  retorno := case when found then 1 else 0 end;
  perform spo_apu_recalcular(a.id_apu);
end $$ language plpgsql;

-- deletes item id_apu_item of APU id_apu, or all of the APU's items when id_apu_item is empty (as
-- Delete sends it); then the APU's price. retorno: how many items were deleted
create function proc_spo_apu_items_eliminar(id_apu_item text, id_apu integer, id_obra integer, id_emp integer,
  out retorno integer) as $$
#variable_conflict use_variable
declare
  uno integer := nullif(trim(id_apu_item), '')::integer;
begin
  delete from apu_items i where i.id_apu = id_apu and i.id_obra = id_obra and i.id_emp = id_emp
    and (uno is null or i.id_apu_item = uno);
  get diagnostics retorno = row_count;
  perform spo_apu_recalcular(id_apu);
end $$ language plpgsql;

-- the tools items (H) of APU id_apu (or cod_apu in the work when id_apu is 0) take percentage porapl
-- over tippor (empty: M, labour) and cost porapl/100 of the APU's labour; then the APU's price
create function proc_spo_apu_items_herramienta(tippor text, porapl numeric, id_apu integer, cod_apu text,
  codusu text, id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
declare
  a integer := spo_apu_buscar(id_apu::text, cod_apu, id_obra, id_emp);
begin
  update apu_items i set tippor = coalesce(nullif(tippor, ''), 'M'), porapl = porapl, codusu = codusu
  where i.id_apu = a and i.tipcom = 'H';
  perform spo_apu_recalcular(a);
end $$ language plpgsql;

-- item id_apu_item of the company takes precio (the master table's) as its prebas and its cost by type;
-- then its APU's price
create function proc_spo_apu_items_actualizarPrecios(id_apu_item text, id_emp integer, precio text)
returns void as $$
#variable_conflict use_variable
declare
  uno integer := nullif(trim(id_apu_item), '')::integer;
  p numeric := nullif(trim(precio), '')::numeric;
  a integer;
begin
  update apu_items i set prebas = p, coscom = spo_apu_item_costo(i.tipcom, i.cancom, i.rendim, p, i.distra)
  where i.id_apu_item = uno and i.id_emp = id_emp and p is not null
  returning i.id_apu into a;
  perform spo_apu_recalcular(a);
end $$ language plpgsql;

-- in the work's APU cod_apu, the items of type tipcom and code codcom take the work's resource codcomD,
-- with its prebas and preuni and their cost by type; then the APU's price. retorno: how many items
-- changed; 0 when codcomD is no resource of the work or the APU has it already
create function proc_spo_apu_items_cambiarRecurso(tipcom text, codcom text, codcomD text, cod_apu text,
  codusu text, id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
declare
  a integer := spo_apu_buscar('0', cod_apu, id_obra, id_emp);
begin
  update apu_items i set codcom = r.cod_recurso, prebas = r.prebas, preuni = r.preuni,
    coscom = spo_apu_item_costo(i.tipcom, i.cancom, i.rendim, r.prebas, i.distra), codusu = codusu
  from recursos r
  where i.id_apu = a and i.tipcom = tipcom and i.codcom = codcom and r.id_obra = id_obra
    and r.cod_recurso = codcomD
    and not exists (select 1 from apu_items x where x.id_apu = a and x.tipcom = tipcom and x.codcom = codcomD);
  get diagnostics retorno = row_count;
  perform spo_apu_recalcular(a);
end $$ language plpgsql;
