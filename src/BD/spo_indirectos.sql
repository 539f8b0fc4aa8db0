set search_path = proc, public;

create function proc_spo_indirectos_consulta(id_emp integer) returns setof indirectos as $$
#variable_conflict use_variable
begin
  return query select * from indirectos i where i.id_emp = id_emp order by i.codnov;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new indirect cost's codnov exists in the company
create function proc_spo_indirectos_actualizar(codnov text, nomnov text, tipnov text, valnov text,
  forope text, codusu text, id_emp integer, nuevo_reg boolean, out retorno integer) as $$
#variable_conflict use_variable
begin
  if nuevo_reg then
    insert into indirectos (codnov, nomnov, tipnov, valnov, forope, codusu, id_emp)
    values (codnov, nomnov, tipnov, valnov, forope, codusu, id_emp) on conflict do nothing;
  else
    update indirectos i set nomnov = nomnov, tipnov = tipnov, valnov = valnov, forope = forope, codusu = codusu
    where i.id_emp = id_emp and i.codnov = codnov;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- retorno: 1 when deleted, with what it applies over, what applies over it and the works' rows of it;
-- 0 when there was none
create function proc_spo_indirectos_eliminar(codnov text, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  delete from indirectos i where i.id_emp = id_emp and i.codnov = codnov;
  retorno := case when found then 1 else 0 end;
  delete from indirectos_det d where d.id_emp = id_emp and codnov in (d.codnov, d.novapl);
  delete from indirectos_centro c where c.id_emp = id_emp and c.codnov = codnov;
  delete from indirectos_centro_det c where c.id_emp = id_emp and c.codnov = codnov;
end $$ language plpgsql;

-- the indirect costs that codnov applies over, with their names
create function proc_spo_indirectos_det_consulta(codnov text, id_emp integer)
returns table(novapl text, nomnov text) as $$
#variable_conflict use_variable
begin
  return query select d.novapl, i.nomnov from indirectos_det d
    left join indirectos i on i.id_emp = d.id_emp and i.codnov = d.novapl
    where d.id_emp = id_emp and d.codnov = codnov order by d.novapl;
end $$ language plpgsql;

create function proc_spo_indirectos_det_actualizar(codnov text, novapl text, codusu text, id_emp integer)
returns void as $$
#variable_conflict use_variable
begin
  insert into indirectos_det (codnov, novapl, codusu, id_emp) values (codnov, novapl, codusu, id_emp)
  on conflict do nothing;
end $$ language plpgsql;

create function proc_spo_indirectos_det_eliminar(codnov text, novapl text, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  delete from indirectos_det d where d.id_emp = id_emp and d.codnov = codnov and d.novapl = novapl;
end $$ language plpgsql;

-- saves the percentage of codnov in work id_obra; id_obra 0: in every work of the company
create function proc_spo_indirectos_centro_actualizar(codnov text, pornov numeric, codusu text,
  id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  insert into indirectos_centro (codnov, pornov, codusu, id_obra, id_emp)
  select codnov, pornov, codusu, c.id_obra, c.id_emp from centros c
  where c.id_emp = id_emp and (id_obra = 0 or c.id_obra = id_obra)
  on conflict on constraint indirectos_centro_pkey do update set pornov = excluded.pornov, codusu = excluded.codusu;
end $$ language plpgsql;

-- deletes the percentage of codnov in the work, with its detail lines
create function proc_spo_indirectos_centro_eliminar(codnov text, id_obra integer, id_emp integer)
returns void as $$
#variable_conflict use_variable
begin
  delete from indirectos_centro c where c.id_obra = id_obra and c.id_emp = id_emp and c.codnov = codnov;
  delete from indirectos_centro_det c where c.id_obra = id_obra and c.id_emp = id_emp and c.codnov = codnov;
end $$ language plpgsql;

-- saves the detail line codigo of codnov in the work, new or not
create function proc_spo_indirectos_centro_det_actualizar(codnov text, codigo text, nombre text,
  unidad text, cantidad numeric, disp numeric, valor numeric, porcentaje numeric, factor numeric,
  codusu text, id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  insert into indirectos_centro_det (codnov, codigo, nombre, unidad, cantidad, disp, valor, porcentaje,
    factor, codusu, id_obra, id_emp)
  values (codnov, codigo, nombre, unidad, cantidad, disp, valor, porcentaje, factor, codusu, id_obra, id_emp)
  on conflict on constraint indirectos_centro_det_pkey do update set nombre = excluded.nombre,
    unidad = excluded.unidad, cantidad = excluded.cantidad, disp = excluded.disp, valor = excluded.valor,
    porcentaje = excluded.porcentaje, factor = excluded.factor, codusu = excluded.codusu;
end $$ language plpgsql;
