set search_path = proc, public;

create function proc_edi_proyectos_consulta(id_emp integer) returns setof proyectos as $$
#variable_conflict use_variable
begin
  return query select * from proyectos p where p.id_emp = id_emp order by p.cod_proyecto;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new project's cod_proyecto exists in the company
create function proc_edi_proyectos_actualizar(cod_proyecto text, nom_proyecto text, logo text, tipo text,
  codusu text, fecact timestamp, id_proyecto integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  if id_proyecto = 0 then
    if exists (select 1 from proyectos p where p.id_emp = id_emp and p.cod_proyecto = cod_proyecto) then
      retorno := 0;
      return;
    end if;
    insert into proyectos (cod_proyecto, nom_proyecto, logo, tipo, codusu, fecact, id_emp)
    values (cod_proyecto, nom_proyecto, logo, tipo, codusu, fecact, id_emp);
  else
    update proyectos p set cod_proyecto = cod_proyecto, nom_proyecto = nom_proyecto, logo = logo,
      tipo = tipo, codusu = codusu, fecact = fecact
    where p.id_proyecto = id_proyecto and p.id_emp = id_emp;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- cod_obra: a work that points at the project, which is then not deleted
create function proc_edi_proyectos_eliminar(id_proyecto integer, id_emp integer, out cod_obra text) as $$
#variable_conflict use_variable
begin
  select c.cod_obra into cod_obra from centros c
    where c.id_emp = id_emp and c.id_proyecto = id_proyecto order by c.cod_obra limit 1;
  if cod_obra is null then
    delete from proyectos p where p.id_proyecto = id_proyecto and p.id_emp = id_emp;
  end if;
end $$ language plpgsql;
