set search_path = proc, public;

create function proc_spo_grupos_consulta(id_emp integer) returns setof grupos as $$
#variable_conflict use_variable
begin
  return query select * from grupos g where g.id_emp = id_emp order by g.cod_grupo;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new group's cod_grupo exists in the company
create function proc_spo_grupos_actualizar(cod_grupo text, nom_grupo text, tipo text, codusu text,
  id_emp integer, nuevo_reg boolean, out retorno integer) as $$
#variable_conflict use_variable
begin
  if nuevo_reg then
    insert into grupos (cod_grupo, nom_grupo, tipo, codusu, id_emp)
    values (cod_grupo, nom_grupo, tipo, codusu, id_emp) on conflict do nothing;
  else
    update grupos g set nom_grupo = nom_grupo, tipo = tipo, codusu = codusu
    where g.id_emp = id_emp and g.cod_grupo = cod_grupo;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- cod_linea: a line of the group, which is then not deleted
create function proc_spo_grupos_delete(cod_grupo text, id_emp integer, out cod_linea text) as $$
#variable_conflict use_variable
begin
  select l.cod_linea into cod_linea from lineas l
    where l.id_emp = id_emp and l.cod_grupo = cod_grupo order by l.cod_linea limit 1;
  if cod_linea is null then
    delete from grupos g where g.id_emp = id_emp and g.cod_grupo = cod_grupo;
  end if;
end $$ language plpgsql;

-- opcion 1: the lines of group cod_grupo; any other: all of the company's lines
create function proc_spo_lineas_consulta(opcion text, cod_grupo text, id_emp integer) returns setof lineas as $$
#variable_conflict use_variable
begin
  return query select * from lineas l
    where l.id_emp = id_emp and (opcion <> '1' or l.cod_grupo = cod_grupo) order by l.cod_linea;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new line's cod_linea exists in the company
create function proc_spo_lineas_actualizar(cod_linea text, nom_linea text, cod_grupo text, codusu text,
  id_emp integer, nuevo_reg boolean, out retorno integer) as $$
#variable_conflict use_variable
begin
  if nuevo_reg then
    insert into lineas (cod_linea, nom_linea, cod_grupo, codusu, id_emp)
    values (cod_linea, nom_linea, cod_grupo, codusu, id_emp) on conflict do nothing;
  else
    update lineas l set nom_linea = nom_linea, cod_grupo = cod_grupo, codusu = codusu
    where l.id_emp = id_emp and l.cod_linea = cod_linea;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- cod_recurso: a resource of the line, in any work of the company, which is then not deleted
create function proc_spo_lineas_eliminar(cod_linea text, id_emp integer, out cod_recurso text) as $$
#variable_conflict use_variable
begin
  select r.cod_recurso into cod_recurso from recursos r
    where r.id_emp = id_emp and r.cod_linea = cod_linea order by r.cod_recurso limit 1;
  if cod_recurso is null then
    delete from lineas l where l.id_emp = id_emp and l.cod_linea = cod_linea;
  end if;
end $$ language plpgsql;
