set search_path = proc, public;

-- Which resources a bulk job takes: opcion 1 the marked ones, 2 those of line valor, 3 those of type
-- valor, any other all of them.
create function spo_recurso_elegido(opcion text, valor text, r recursos) returns boolean as $$
#variable_conflict use_variable
begin
  return case opcion when '1' then r.marrec when '2' then r.cod_linea = valor
    when '3' then r.tipo = valor else true end;
end $$ language plpgsql;

-- Copies resources ids into work destino, each under its code followed by sufijo, unless that code is
-- there already; codusu null keeps each one's.
create function spo_recursos_copia(ids integer[], destino integer, codusu text, sufijo text) returns void as $$
#variable_conflict use_variable
begin
  insert into recursos (id_emp, id_obra, cod_recurso, codusu, tipo, nom_recurso, und_recurso, cod_linea,
    fecuni, ivarec, desconta, activo, conable, poriva, preuni, pordes, prebas, kprest, ivaex, codref,
    stock, preunialt, trm, temporal, moneda, cod_fase, peso, factor, codobr, id_prov, por_ivaded)
  select d.id_emp, d.id_obra, r.cod_recurso || sufijo, coalesce(codusu, r.codusu), r.tipo, r.nom_recurso,
    r.und_recurso, r.cod_linea, r.fecuni, r.ivarec, r.desconta, r.activo, r.conable, r.poriva, r.preuni,
    r.pordes, r.prebas, r.kprest, r.ivaex, r.codref, r.stock, r.preunialt, r.trm, r.temporal, r.moneda,
    r.cod_fase, r.peso, r.factor, r.codobr, r.id_prov, r.por_ivaded
  from recursos r join centros d on d.id_obra = destino
  where r.id_recurso = any (ids) order by r.id_recurso
  on conflict do nothing;
end $$ language plpgsql;

-- opcion 1: the work's marked resources; any other: all of them
create function proc_spo_recursos_consulta(id_obra integer, id_emp integer, opcion text) returns setof recursos as $$
#variable_conflict use_variable
begin
  return query select * from recursos r
    where r.id_obra = id_obra and r.id_emp = id_emp and (opcion <> '1' or r.marrec) order by r.cod_recurso;
end $$ language plpgsql;

-- the work's resources of type tipo; opcion 1: only the one of code cod_recurso
create function proc_spo_recursos_consultas(opcion text, tipo text, cod_recurso text, id_obra integer,
  id_emp integer) returns setof recursos as $$
#variable_conflict use_variable
begin
  return query select * from recursos r
    where r.id_obra = id_obra and r.id_emp = id_emp and r.tipo = tipo
      and (opcion <> '1' or r.cod_recurso = cod_recurso)
    order by r.cod_recurso;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new resource's cod_recurso exists in the work
create function proc_spo_recursos_actualizar(tipo text, cod_recurso text, nom_recurso text,
  und_recurso text, cod_linea text, fecuni timestamp, ivarec boolean, desconta boolean, activo boolean,
  conable boolean, poriva numeric, preuni numeric, pordes numeric, prebas numeric, kprest numeric,
  ivaex boolean, codref text, stock integer, preunialt numeric, trm boolean, temporal boolean,
  moneda text, cod_fase text, peso numeric, factor numeric, codusu text, codobr text,
  id_recurso integer, id_prov integer, id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  if id_recurso = 0 then
    insert into recursos (tipo, cod_recurso, nom_recurso, und_recurso, cod_linea, fecuni, ivarec,
      desconta, activo, conable, poriva, preuni, pordes, prebas, kprest, ivaex, codref, stock,
      preunialt, trm, temporal, moneda, cod_fase, peso, factor, codusu, codobr, id_prov, id_obra, id_emp)
    values (tipo, cod_recurso, nom_recurso, und_recurso, cod_linea, fecuni, ivarec,
      desconta, activo, conable, poriva, preuni, pordes, prebas, kprest, ivaex, codref, stock,
      preunialt, trm, temporal, moneda, cod_fase, peso, factor, codusu, codobr, id_prov, id_obra, id_emp)
    on conflict do nothing;
  else
    update recursos r set tipo = tipo, cod_recurso = cod_recurso, nom_recurso = nom_recurso,
      und_recurso = und_recurso, cod_linea = cod_linea, fecuni = fecuni, ivarec = ivarec,
      desconta = desconta, activo = activo, conable = conable, poriva = poriva, preuni = preuni,
      pordes = pordes, prebas = prebas, kprest = kprest, ivaex = ivaex, codref = codref, stock = stock,
      preunialt = preunialt, trm = trm, temporal = temporal, moneda = moneda, cod_fase = cod_fase,
      peso = peso, factor = factor, codusu = codusu, codobr = codobr, id_prov = id_prov
    where r.id_recurso = id_recurso and r.id_obra = id_obra and r.id_emp = id_emp;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- cod_apu: the APU (the first by code) whose item uses the resource, which is then kept
create function proc_spo_recursos_eliminar(id_recurso integer, id_obra integer, id_emp integer,
  out cod_apu text) as $$
#variable_conflict use_variable
begin
  select a.cod_apu into cod_apu from recursos r join apu_items i on i.id_obra = r.id_obra
      and i.codcom = r.cod_recurso and i.tipcom <> 'A' join apus a on a.id_apu = i.id_apu
    where r.id_recurso = id_recurso and r.id_obra = id_obra and r.id_emp = id_emp
    order by a.cod_apu limit 1;
  if cod_apu is null then
    delete from recursos r where r.id_recurso = id_recurso and r.id_obra = id_obra and r.id_emp = id_emp;
  end if;
end $$ language plpgsql;

-- opcion 1: marks (estado true) or unmarks the resource id_recurso; any other: every resource of the work
create function proc_spo_recursos_opciones(estado boolean, id_recurso integer, opcion integer,
  id_obra integer, id_emp integer, codusu text) returns void as $$
#variable_conflict use_variable
begin
  update recursos r set marrec = estado
  where r.id_obra = id_obra and r.id_emp = id_emp and (opcion <> 1 or r.id_recurso = id_recurso);
end $$ language plpgsql;

-- To the resources that spo_recurso_elegido(opcion, opcion_valor) takes, each value whose switch is on:
-- iva poriva, ivaded por_ivaded, descto pordes, kprest kprest, factor, fase cod_fase,
-- controlable conable, deducible desconta
create function proc_spo_recursos_porcentajes(opcion text, opcion_valor text, act_iva boolean,
  por_iva numeric, act_ivaded boolean, por_ivaded numeric, act_descto boolean, por_descto numeric,
  act_kprest boolean, por_kprest numeric, rev_factor boolean, por_factor numeric, act_fase boolean,
  cod_fase text, act_controlable boolean, controlable boolean, act_deducible boolean,
  deducible boolean, codusu text, id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update recursos r set poriva = case when act_iva then por_iva else r.poriva end,
    por_ivaded = case when act_ivaded then por_ivaded else r.por_ivaded end,
    pordes = case when act_descto then por_descto else r.pordes end,
    kprest = case when act_kprest then por_kprest else r.kprest end,
    factor = case when rev_factor then por_factor else r.factor end,
    cod_fase = case when act_fase then cod_fase else r.cod_fase end,
    conable = case when act_controlable then controlable else r.conable end,
    desconta = case when act_deducible then deducible else r.desconta end,
    codusu = codusu
  where r.id_obra = id_obra and r.id_emp = id_emp and spo_recurso_elegido(opcion, opcion_valor, r);
end $$ language plpgsql;

-- opcion 1: deletes the work's marked resources; any other: all of them. Those that an APU item uses
-- are kept, and msj names each with the first APU (by code) that uses it; empty when all went
create function proc_spo_recursos_eliminar_opc(opcion text, id_obra integer, id_emp integer,
  codusu text, out msj text) as $$
#variable_conflict use_variable
begin
  select string_agg(u.cod_recurso || ' (APU ' || u.cod_apu || ')', ', ' order by u.cod_recurso) into msj
  from (select distinct on (r.cod_recurso) r.cod_recurso, a.cod_apu from recursos r
      join apu_items i on i.id_obra = r.id_obra and i.codcom = r.cod_recurso and i.tipcom <> 'A'
      join apus a on a.id_apu = i.id_apu
    where r.id_obra = id_obra and r.id_emp = id_emp and (opcion <> '1' or r.marrec)
    order by r.cod_recurso, a.cod_apu) u;
  delete from recursos r where r.id_obra = id_obra and r.id_emp = id_emp and (opcion <> '1' or r.marrec)
    and not exists (select 1 from apu_items i where i.id_obra = r.id_obra and i.codcom = r.cod_recurso
      and i.tipcom <> 'A');
  msj := case when msj is null then '' else 'No eliminados, los usa un APU: ' || msj end;
end $$ language plpgsql;

-- copies into the work the company's base resources whose code it lacks
create function proc_spo_recursos_copiarBD(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  perform spo_recursos_copia(array(select r.id_recurso from recursos r join centros c on c.id_obra = r.id_obra
    where c.id_emp = id_emp and c.cod_obra = '000'), id_obra, null, '');
end $$ language plpgsql;

-- copies into work id_obraD the resources of work id_obraO that spo_recurso_elegido(opcion, valor) takes
-- and whose code it lacks
create function proc_spo_recursos_trasladar(opcion text, valor text, id_obraO integer, id_obraD integer,
  id_emp integer, codusu text) returns void as $$
#variable_conflict use_variable
begin
  perform spo_recursos_copia(array(select r.id_recurso from recursos r where r.id_obra = id_obraO
    and r.id_emp = id_emp and spo_recurso_elegido(opcion, valor, r)), id_obraD, codusu, '');
end $$ language plpgsql;

-- copies resource tipo cod_recurso of work id_obraO into work id_obraD, unless its code is there
create function proc_spo_recursos_copiar(tipo text, cod_recurso text, id_obraO integer, id_obraD integer,
  id_emp integer, codusu text) returns void as $$
#variable_conflict use_variable
begin
  perform spo_recursos_copia(array(select r.id_recurso from recursos r where r.id_obra = id_obraO
    and r.id_emp = id_emp and r.tipo = tipo and r.cod_recurso = cod_recurso), id_obraD, codusu, '');
end $$ language plpgsql;

-- clones the work's resource id_recurso under its code followed by "C", unless that code exists
create function proc_spo_recursos_clonar(id_obra integer, id_emp integer, id_recurso integer) returns void as $$
#variable_conflict use_variable
begin
  perform spo_recursos_copia(array(select r.id_recurso from recursos r where r.id_obra = id_obra
    and r.id_emp = id_emp and r.id_recurso = id_recurso), id_obra, null, 'C');
end $$ language plpgsql;

-- choice 1: every resource of the work takes the prices (preuni, prebas, preunialt) of the base
-- resource of its code; any other: only where that base resource is supplier id_proveedor's.
-- retorno: how many were updated
create function proc_spo_recursos_banco_datos(choice text, id_proveedor integer, fecvig timestamp,
  id_obra integer, id_emp integer, codusu text, out retorno integer) as $$
#variable_conflict use_variable
begin
  update recursos r set preuni = b.preuni, prebas = b.prebas, preunialt = b.preunialt, fecuni = fecvig,
    codusu = codusu
  from recursos b join centros c on c.id_obra = b.id_obra
  where c.id_emp = id_emp and c.cod_obra = '000' and b.cod_recurso = r.cod_recurso
    and r.id_obra = id_obra and r.id_emp = id_emp and r.id_obra <> b.id_obra
    and (choice = '1' or b.id_prov = id_proveedor);
  get diagnostics retorno = row_count;
end $$ language plpgsql;
