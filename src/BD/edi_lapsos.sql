set search_path = proc, public;

-- retorno: 1 when saved; a period is new when its codlap is not in the company, else it is updated
create function proc_edi_lapsos_actualizar(codlap text, nomlap text, fecini date, fecfin date, estcie boolean,
  codusu text, fecact timestamp, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  update lapsos l set nomlap = nomlap, fecini = fecini, fecfin = fecfin, estcie = estcie, codusu = codusu,
    fecact = fecact
  where l.id_emp = id_emp and l.codlap = codlap;
  if not found then
    insert into lapsos (id_emp, codlap, nomlap, fecini, fecfin, estcie, codusu, fecact)
    values (id_emp, codlap, nomlap, fecini, fecfin, estcie, codusu, fecact);
  end if;
  retorno := 1;
end $$ language plpgsql;

-- estcie: the work's closing state for period codlap; programa and tipobr go to the work itself.
-- retorno: 1 when saved; 0 when the work or the period is not in the company
create function proc_edi_lapsos_centro_update(codlap text, estcie boolean, codusu text, fecact timestamp,
  programa text, tipobr integer, id_obra integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  retorno := 0;
  if not exists (select 1 from lapsos l where l.id_emp = id_emp and l.codlap = codlap) then
    return;
  end if;
  update centros c set programa = programa, tipobr = tipobr, codusu = codusu, fecact = fecact
  where c.id_obra = id_obra and c.id_emp = id_emp;
  if not found then
    return;
  end if;
  update lapsos_centros lc set estcie = estcie, codusu = codusu, fecact = fecact
  where lc.id_obra = id_obra and lc.codlap = codlap;
  if not found then
    insert into lapsos_centros (id_emp, id_obra, codlap, estcie, codusu, fecact)
    values (id_emp, id_obra, codlap, estcie, codusu, fecact);
  end if;
  retorno := 1;
end $$ language plpgsql;

create function proc_edi_lapsos_centro_actualizar(programa text, tipobr integer, codusu text, fecact timestamp,
  id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update centros c set programa = programa, tipobr = tipobr, codusu = codusu, fecact = fecact
  where c.id_obra = id_obra and c.id_emp = id_emp;
end $$ language plpgsql;

-- activo: true turns the period active, false inactive; the company's other periods are left as they are
create function proc_edi_lapsos_activo_actualizar(codlap text, codusu text, activo boolean, id_emp integer)
returns void as $$
#variable_conflict use_variable
begin
  update lapsos l set activo = activo, codusu = codusu where l.id_emp = id_emp and l.codlap = codlap;
end $$ language plpgsql;
