set search_path = proc, public;

-- opcion 1: the profile codperf; any other: all profiles
create function proc_edi_perfiles_consulta(codperf text, opcion text) returns setof perfiles as $$
#variable_conflict use_variable
begin
  return query select * from perfiles p where opcion <> '1' or p.codperf = codperf order by p.codperf;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new profile's codperf exists, or the profile to edit does not
create function proc_edi_perfiles_actualizar(codperf text, nomperf text, codusu text, nuevo_reg boolean,
  out retorno integer) as $$
#variable_conflict use_variable
begin
  if nuevo_reg then
    if exists (select 1 from perfiles p where p.codperf = codperf) then
      retorno := 0;
      return;
    end if;
    insert into perfiles (codperf, nomperf, codusu) values (codperf, nomperf, codusu);
  else
    update perfiles p set nomperf = nomperf, codusu = codusu where p.codperf = codperf;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- retorno: 1 when deleted with its modules; 0 while a user holds the profile, or when there is none
create function proc_edi_perfiles_eliminar(codperf text, out retorno integer) as $$
#variable_conflict use_variable
begin
  retorno := 0;
  if exists (select 1 from usuarios u where u.codperf = codperf) then
    return;
  end if;
  delete from perfiles p where p.codperf = codperf;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

create function proc_edi_perfiles_det_consulta(codperf text) returns setof perfiles_det as $$
#variable_conflict use_variable
begin
  return query select * from perfiles_det d where d.codperf = codperf order by d.codmod;
end $$ language plpgsql;

-- saves the five flags of module codmod for the profile
create function proc_edi_perfiles_det_actualizar(codperf text, codmod text, modent boolean, modnue boolean,
  modedi boolean, modeli boolean, modimp boolean, codusu text) returns void as $$
#variable_conflict use_variable
begin
  update perfiles_det d set modent = modent, modnue = modnue, modedi = modedi, modeli = modeli,
    modimp = modimp, codusu = codusu
  where d.codperf = codperf and d.codmod = codmod;
  if not found then
    insert into perfiles_det (codperf, codmod, modent, modnue, modedi, modeli, modimp, codusu)
    values (codperf, codmod, modent, modnue, modedi, modeli, modimp, codusu);
  end if;
end $$ language plpgsql;

-- opcion 1 to 5: that flag (modent, modnue, modedi, modeli, modimp), 0: all five, set to auxiliar on every module of the profile
create function proc_edi_perfiles_det_asignar(codperf text, auxiliar boolean, opcion text, codusu text)
returns void as $$
#variable_conflict use_variable
begin
  update perfiles_det d set
    modent = case when opcion in ('0', '1') then auxiliar else d.modent end,
    modnue = case when opcion in ('0', '2') then auxiliar else d.modnue end,
    modedi = case when opcion in ('0', '3') then auxiliar else d.modedi end,
    modeli = case when opcion in ('0', '4') then auxiliar else d.modeli end,
    modimp = case when opcion in ('0', '5') then auxiliar else d.modimp end,
    codusu = codusu
  where d.codperf = codperf;
end $$ language plpgsql;

create function proc_edi_usuarios_consulta() returns setof usuarios as $$
begin
  return query select * from usuarios u order by u.codusr;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new user's codusr exists, or the user to edit does not
create function proc_edi_usuarios_actualizar(codusr text, nomusu text, conusu text, codperf text, supusu boolean,
  inactivo boolean, fecexp date, codusu text, codusr2 text, clave2 text, email text, clave text, servicio text,
  ssl boolean, nuevo_reg boolean, out retorno integer) as $$
#variable_conflict use_variable
begin
  if nuevo_reg then
    if exists (select 1 from usuarios u where u.codusr = codusr) then
      retorno := 0;
      return;
    end if;
    insert into usuarios (codusr, nomusu, conusu, codperf, supusu, inactivo, fecexp, codusu, codusr2, clave2,
      email, clave, servicio, ssl)
    values (codusr, nomusu, conusu, codperf, supusu, inactivo, fecexp, codusu, codusr2, clave2,
      email, clave, servicio, ssl);
  else
    update usuarios u set nomusu = nomusu, conusu = conusu, codperf = codperf, supusu = supusu,
      inactivo = inactivo, fecexp = fecexp, codusu = codusu, codusr2 = codusr2, clave2 = clave2,
      email = email, clave = clave, servicio = servicio, ssl = ssl
    where u.codusr = codusr;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

create function proc_edi_usuarios_eliminar(codusr text) returns void as $$
#variable_conflict use_variable
begin
  delete from usuarios u where u.codusr = codusr;
end $$ language plpgsql;

-- asociado: the e-mail address associated with the user, kept as its email
create function proc_edi_usuarios_email(codusr text, asociado text) returns void as $$
#variable_conflict use_variable
begin
  update usuarios u set email = asociado where u.codusr = codusr;
end $$ language plpgsql;

-- the company's works; marca: true when the user may use the work
create function proc_edi_usuarios_centros_consulta(codusr text, id_emp integer)
returns table(id_obra integer, cod_obra text, nom_obra text, marca boolean) as $$
#variable_conflict use_variable
begin
  return query select c.id_obra, c.cod_obra, c.nom_obra,
    exists (select 1 from usuarios_centros uc where uc.codusr = codusr and uc.id_obra = c.id_obra)
  from centros c where c.id_emp = id_emp order by c.cod_obra;
end $$ language plpgsql;

-- marca true grants, false withdraws; opcion 1: the work id_obra, any other: all the company's works
create function proc_edi_usuarios_centros_actualizar(codusr text, marca boolean, opcion text, codusu text,
  id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  delete from usuarios_centros uc where uc.codusr = codusr and uc.id_emp = id_emp
    and (opcion <> '1' or uc.id_obra = id_obra);
  if marca then
    insert into usuarios_centros (codusr, id_emp, id_obra, codusu)
    select codusr, c.id_emp, c.id_obra, codusu from centros c
    where c.id_emp = id_emp and (opcion <> '1' or c.id_obra = id_obra);
  end if;
end $$ language plpgsql;

-- the five flags of the user's profile for module codmod, as 1 or 0; no row when there is none
create function proc_edi_db_permisos(codusu text, codmod text) returns table(permiso text) as $$
#variable_conflict use_variable
begin
  return query select concat(d.modent::int, d.modnue::int, d.modedi::int, d.modeli::int, d.modimp::int)
  from usuarios u join perfiles_det d on d.codperf = u.codperf
  where u.codusr = codusu and d.codmod = codmod;
end $$ language plpgsql;
