set search_path = proc, public;

create function proc_spo_capitulos_select(id_obra integer, id_emp integer) returns setof capitulos as $$
#variable_conflict use_variable
begin
  return query select * from capitulos c where c.id_obra = id_obra and c.id_emp = id_emp order by c.cod_capitulo;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new chapter's code exists in the work, or an edit would take another's.
-- The work's APUs in the chapter keep its code.
create function proc_spo_capitulos_actualizar(cod_capitulo text, nom_capitulo text, tipo text, codusu text,
  id_capitulo integer, id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  if id_capitulo = 0 then
    insert into capitulos (cod_capitulo, nom_capitulo, tipo, codusu, id_obra, id_emp)
    values (cod_capitulo, nom_capitulo, tipo, codusu, id_obra, id_emp) on conflict do nothing;
  else
    update capitulos c set cod_capitulo = cod_capitulo, nom_capitulo = nom_capitulo, tipo = tipo, codusu = codusu
    where c.id_capitulo = id_capitulo and c.id_obra = id_obra and c.id_emp = id_emp
      and not exists (select 1 from capitulos o where o.id_obra = id_obra and o.cod_capitulo = cod_capitulo
        and o.id_capitulo <> id_capitulo);
  end if;
  retorno := case when found then 1 else 0 end;
  update apus a set cod_capitulo = cod_capitulo where retorno = 1 and a.id_capitulo = id_capitulo;
end $$ language plpgsql;

-- opcion 1: the chapter's APUs are left without chapter; any other: refused while an APU is in it.
-- retorno: 1 when deleted, 0 otherwise
create function proc_spo_capitulos_eliminar(id_capitulo integer, id_obra integer, id_emp integer,
  opcion text, out retorno integer) as $$
#variable_conflict use_variable
begin
  retorno := 0;
  if coalesce(opcion, '') <> '1' and exists (select 1 from apus a where a.id_capitulo = id_capitulo) then
    return;
  end if;
  update apus a set id_capitulo = null, cod_capitulo = null
  where a.id_capitulo = id_capitulo and a.id_obra = id_obra and a.id_emp = id_emp;
  delete from capitulos c where c.id_capitulo = id_capitulo and c.id_obra = id_obra and c.id_emp = id_emp;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- opcion 1: each chapter's name of the work gets its code in front ("01 Preliminares"); any other:
-- takes that code off again
create function proc_spo_capitulos_prefijo(opcion text, id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update capitulos c set nom_capitulo = case when opcion = '1' then c.cod_capitulo || ' ' || c.nom_capitulo
      else substr(c.nom_capitulo, length(c.cod_capitulo) + 2) end
  where c.id_obra = id_obra and c.id_emp = id_emp
    and (left(c.nom_capitulo, length(c.cod_capitulo) + 1) = c.cod_capitulo || ' ') = (opcion is distinct from '1');
end $$ language plpgsql;

-- copies into the work the company's base chapters whose code it lacks
create function proc_spo_capitulos_copiarBD(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  insert into capitulos (id_emp, id_obra, cod_capitulo, nom_capitulo, tipo, codusu)
  select d.id_emp, d.id_obra, b.cod_capitulo, b.nom_capitulo, b.tipo, b.codusu
  from capitulos b join centros c on c.id_obra = b.id_obra join centros d on d.id_obra = id_obra
  where c.id_emp = id_emp and c.cod_obra = '000' and d.id_emp = id_emp order by b.cod_capitulo
  on conflict do nothing;
end $$ language plpgsql;

-- makes the chapter's copy cod_capituloD nom_capituloD (type kept) in the work, and into it a copy of
-- the chapter's activities of front id_frenteO (0: those without front) in front id_frenteD (0: their own).
-- retorno: 1 when made; 0 when there is no chapter id_capitulo or the work has code cod_capituloD
create function proc_spo_capitulos_clonar(id_capitulo integer, cod_capituloD text, nom_capituloD text,
  id_frenteO integer, id_frenteD integer, id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
declare
  n integer;
begin
  insert into capitulos (id_emp, id_obra, cod_capitulo, nom_capitulo, tipo, codusu)
  select c.id_emp, c.id_obra, cod_capituloD, nom_capituloD, c.tipo, c.codusu from capitulos c
  where c.id_capitulo = id_capitulo and c.id_obra = id_obra and c.id_emp = id_emp
  on conflict do nothing returning capitulos.id_capitulo into n;
  retorno := case when n is null then 0 else 1 end;
  perform spo_actividades_copia(array(select t.id_actividad from actividades t where n is not null
    and t.id_capitulo = id_capitulo and t.id_frente is not distinct from nullif(id_frenteO, 0)),
    id_obra, n, nullif(id_frenteD, 0), null, null);
end $$ language plpgsql;

create function proc_spo_frentes_select(id_obra integer, id_emp integer) returns setof frentes as $$
#variable_conflict use_variable
begin
  return query select * from frentes f where f.id_obra = id_obra and f.id_emp = id_emp order by f.cod_frente;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new front's code exists in the work, or an edit would take another's
create function proc_spo_frentes_actualizar(cod_frente text, nom_frente text, canfre numeric, canfre2 numeric,
  canfre3 numeric, area numeric, area2 numeric, area3 numeric, codusu text, id_frente integer,
  id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  if id_frente = 0 then
    insert into frentes (cod_frente, nom_frente, canfre, canfre2, canfre3, area, area2, area3, codusu, id_obra, id_emp)
    values (cod_frente, nom_frente, canfre, canfre2, canfre3, area, area2, area3, codusu, id_obra, id_emp)
    on conflict do nothing;
  else
    update frentes f set cod_frente = cod_frente, nom_frente = nom_frente, canfre = canfre, canfre2 = canfre2,
      canfre3 = canfre3, area = area, area2 = area2, area3 = area3, codusu = codusu
    where f.id_frente = id_frente and f.id_obra = id_obra and f.id_emp = id_emp
      and not exists (select 1 from frentes o where o.id_obra = id_obra and o.cod_frente = cod_frente
        and o.id_frente <> id_frente);
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- opcion 1: the front's activities go with it; any other: they stay, without front.
-- retorno: 1 when deleted, 0 when there was none
create function proc_spo_frentes_eliminar(id_frente integer, id_obra integer, id_emp integer, codusu text,
  opcion text, out retorno integer) as $$
#variable_conflict use_variable
begin
  delete from actividades t where opcion = '1' and t.id_frente = id_frente and t.id_obra = id_obra;
  delete from frentes f where f.id_frente = id_frente and f.id_obra = id_obra and f.id_emp = id_emp;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- makes the front's copy cod_frenteD nom_frenteD with its quantities and areas, and a copy of the
-- activities that hang from it.
-- retorno: 1 when made; 0 when there is no front id_frente or the work has code cod_frenteD
create function proc_spo_frentes_clonar(cod_frenteD text, nom_frenteD text, codusu text, id_frente integer,
  id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
declare
  n integer;
begin
  insert into frentes (id_emp, id_obra, cod_frente, nom_frente, canfre, canfre2, canfre3, area, area2, area3, codusu)
  select f.id_emp, f.id_obra, cod_frenteD, nom_frenteD, f.canfre, f.canfre2, f.canfre3, f.area, f.area2,
    f.area3, codusu
  from frentes f where f.id_frente = id_frente and f.id_obra = id_obra and f.id_emp = id_emp
  on conflict do nothing returning frentes.id_frente into n;
  retorno := case when n is null then 0 else 1 end;
  perform spo_actividades_copia(array(select t.id_actividad from actividades t where n is not null
    and t.id_frente = id_frente), id_obra, null, n, null, codusu);
end $$ language plpgsql;
