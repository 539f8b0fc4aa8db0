set search_path = proc, public;

-- the company's works (but its base centro "000") with their progress: how many lines their start
-- certificate has, how many are completed, and avance, the lines' average progress in percent (a
-- completed line counts 100; 0 without lines)
create function proc_edi_avance_consulta(id_emp integer) returns table (id_obra integer, cod_obra text,
  nom_obra text, lineas bigint, completadas bigint, avance numeric) as $$
#variable_conflict use_variable
begin
  return query select c.id_obra, c.cod_obra, c.nom_obra, count(l.codigo), count(l.codigo) filter (where l.completado),
      round(avg(case when l.completado then 100 else coalesce(l.avance, 0) end), 2)
    from centros c left join actas_iniciacion l on l.id_obra = c.id_obra
    where c.id_emp = id_emp and c.cod_obra <> '000'
    group by c.id_obra order by c.cod_obra;
end $$ language plpgsql;

-- the lines of the work's start certificate by code, opc 1: the completed ones; 2: those pending; any
-- other: all; auxiliar, when not empty: only the line of that code
create function proc_edi_avance_consultas(opc text, auxiliar text, id_obra integer, id_emp integer)
returns setof actas_iniciacion as $$
#variable_conflict use_variable
begin
  return query select * from actas_iniciacion l
    where l.id_obra = id_obra and l.id_emp = id_emp and (coalesce(auxiliar, '') = '' or l.codigo = auxiliar)
      and case opc when '1' then coalesce(l.completado, false) when '2' then not coalesce(l.completado, false)
        else true end
    order by l.codigo;
end $$ language plpgsql;
