set search_path = proc, public;

-- saves line codigo of the work's start certificate, new or not
create function proc_spo_actas_iniciacion_actualizar(codigo text, descripcion text, fecini date, fecfin date,
  chkfecini boolean, chkfecfin boolean, duracion numeric, responsable text, avance numeric,
  completado boolean, observacion text, sci text, scc text, sic text, id_obra integer, id_emp integer)
returns void as $$
#variable_conflict use_variable
begin
  insert into actas_iniciacion (codigo, descripcion, fecini, fecfin, chkfecini, chkfecfin, duracion,
    responsable, avance, completado, observacion, sci, scc, sic, id_obra, id_emp)
  values (codigo, descripcion, fecini, fecfin, chkfecini, chkfecfin, duracion, responsable, avance,
    completado, observacion, sci, scc, sic, id_obra, id_emp)
  on conflict on constraint actas_iniciacion_pkey do update set descripcion = excluded.descripcion,
    fecini = excluded.fecini, fecfin = excluded.fecfin, chkfecini = excluded.chkfecini,
    chkfecfin = excluded.chkfecfin, duracion = excluded.duracion, responsable = excluded.responsable,
    avance = excluded.avance, completado = excluded.completado, observacion = excluded.observacion,
    sci = excluded.sci, scc = excluded.scc, sic = excluded.sic;
end $$ language plpgsql;

-- The work's activities' cost by chapter code and month: each activity's cosana spread evenly over the
-- days of its line of the start certificate (codigo its cod_alterno), fecini to fecfin (fecini alone:
-- that day). Activities without such a line, or without its fecini, are left out
create function spo_flujos_meses(obra integer) returns table (cod_capitulo text, mes date, valor numeric) as $$
#variable_conflict use_variable
begin
  return query select coalesce(c.cod_capitulo, ''), date_trunc('month', g.dia)::date,
      sum(t.cosana / (greatest(l.fecfin, l.fecini) - l.fecini + 1))
    from actividades t join actas_iniciacion l on l.id_obra = t.id_obra and l.codigo = t.cod_alterno
      left join capitulos c on c.id_capitulo = t.id_capitulo
      cross join generate_series(l.fecini, greatest(l.fecfin, l.fecini), interval '1 day') g(dia)
    where t.id_obra = obra
    group by 1, 2;
end $$ language plpgsql;

-- the work's cash flow (tipo O): its activities' cost by month, as spo_flujos_meses spreads it
create function proc_spo_flujos_actualizar(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  delete from flujos x where x.id_obra = id_obra and x.id_emp = id_emp and x.tipo = 'O';
  insert into flujos (id_emp, id_obra, tipo, mes, valor)
  select c.id_emp, c.id_obra, 'O', m.mes, round(sum(m.valor), 2)
  from centros c cross join spo_flujos_meses(c.id_obra) m
  where c.id_obra = id_obra and c.id_emp = id_emp group by c.id_emp, c.id_obra, m.mes;
end $$ language plpgsql;

-- the work's cash flow by chapter (tipo C): as the work's, for each chapter code
create function proc_spo_flujos_capitulos(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  delete from flujos x where x.id_obra = id_obra and x.id_emp = id_emp and x.tipo = 'C';
  insert into flujos (id_emp, id_obra, tipo, cod_capitulo, mes, valor)
  select c.id_emp, c.id_obra, 'C', m.cod_capitulo, m.mes, round(m.valor, 2)
  from centros c cross join spo_flujos_meses(c.id_obra) m where c.id_obra = id_obra and c.id_emp = id_emp;
end $$ language plpgsql;

-- the work's projected cash flow (tipo P): its whole budget spread evenly over the days from the first
-- fecini of its start certificate to the last fecfin
create function proc_spo_flujos_proyectado(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
declare
  ini date;
  fin date;
  total numeric := (select sum(t.cosana) from actividades t where t.id_obra = id_obra and t.id_emp = id_emp);
begin
  select min(l.fecini), max(greatest(l.fecfin, l.fecini)) into ini, fin
  from actas_iniciacion l where l.id_obra = id_obra and l.id_emp = id_emp;
  delete from flujos x where x.id_obra = id_obra and x.id_emp = id_emp and x.tipo = 'P';
  insert into flujos (id_emp, id_obra, tipo, mes, valor)
  select id_emp, id_obra, 'P', date_trunc('month', g.dia)::date, round(count(*) * total / (fin - ini + 1), 2)
  from generate_series(ini, fin, interval '1 day') g(dia) where total is not null group by 4;
end $$ language plpgsql;
