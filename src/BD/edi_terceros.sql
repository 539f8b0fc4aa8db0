set search_path = proc, public;

create function proc_edi_prov_consulta(id_emp integer) returns setof terceros as $$
#variable_conflict use_variable
begin
  return query select * from terceros t where t.id_emp = id_emp order by t.codpro;
end $$ language plpgsql;

-- opcion 1: the highest numeric codpro (no row when none); 2: the CIIU codes; 3: the classes (codigo, nombre)
create function proc_edi_prov_consultas(opcion text, id_emp integer)
returns table(codpro text, codigo text, nombre text) as $$
#variable_conflict use_variable
begin
  if opcion = '1' then
    return query select t.codpro, null::text, null::text from terceros t
      where t.id_emp = id_emp and t.codpro ~ '^[0-9]+$' order by t.codpro::numeric desc limit 1;
  elsif opcion = '2' then
    return query select null::text, ci.codciiu, ci.nomciiu from prov_ciiu ci where ci.id_emp = id_emp order by ci.codciiu;
  elsif opcion = '3' then
    return query select null::text, cl.codclase, cl.nomclase from prov_clases cl where cl.id_emp = id_emp order by cl.codclase;
  end if;
end $$ language plpgsql;

-- retorno: the new id_prov, or the id_prov updated; 0 when a new party's codpro exists in the company
create function proc_edi_prov_actualizar(codpro text, nompro text, nom_rep text, nitpro text, dv text,
  fecter date, tipoid text, tipper text, codpais text, coddep text, codciu text, dirpro text, telefo text,
  contacto text, email text, web text, plaind text, reg_mtl text, ciiu text, clase text, observa text,
  especializa text, cliente boolean, inactivo boolean, proveedor boolean, contratista boolean,
  provisional boolean, grancon boolean, regcom boolean, regsim boolean, autret boolean, autret1 boolean,
  act_ind boolean, act_com boolean, act_ser boolean, ica boolean, tarifa numeric, tasa numeric, codusu text,
  fecact timestamp, id_prov integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  if id_prov = 0 then
    if exists (select 1 from terceros t where t.id_emp = id_emp and t.codpro = codpro) then
      retorno := 0;
      return;
    end if;
    insert into terceros (id_emp, codpro, nompro, nom_rep, nitpro, dv, fecter, tipoid, tipper, codpais, coddep,
      codciu, dirpro, telefo, contacto, email, web, plaind, reg_mtl, ciiu, clase, observa, especializa, cliente,
      inactivo, proveedor, contratista, provisional, grancon, regcom, regsim, autret, autret1, act_ind, act_com,
      act_ser, ica, tarifa, tasa, codusu, fecact)
    values (id_emp, codpro, nompro, nom_rep, nitpro, dv, fecter, tipoid, tipper, codpais, coddep,
      codciu, dirpro, telefo, contacto, email, web, plaind, reg_mtl, ciiu, clase, observa, especializa, cliente,
      inactivo, proveedor, contratista, provisional, grancon, regcom, regsim, autret, autret1, act_ind, act_com,
      act_ser, ica, tarifa, tasa, codusu, fecact)
    returning terceros.id_prov into retorno;
  else
    update terceros t set codpro = codpro, nompro = nompro, nom_rep = nom_rep, nitpro = nitpro, dv = dv,
      fecter = fecter, tipoid = tipoid, tipper = tipper, codpais = codpais, coddep = coddep, codciu = codciu,
      dirpro = dirpro, telefo = telefo, contacto = contacto, email = email, web = web, plaind = plaind,
      reg_mtl = reg_mtl, ciiu = ciiu, clase = clase, observa = observa, especializa = especializa,
      cliente = cliente, inactivo = inactivo, proveedor = proveedor, contratista = contratista,
      provisional = provisional, grancon = grancon, regcom = regcom, regsim = regsim, autret = autret,
      autret1 = autret1, act_ind = act_ind, act_com = act_com, act_ser = act_ser, ica = ica, tarifa = tarifa,
      tasa = tasa, codusu = codusu, fecact = fecact
    where t.id_prov = id_prov and t.id_emp = id_emp;
    retorno := case when found then id_prov else 0 end;
  end if;
end $$ language plpgsql;

create function proc_edi_prov_eliminar(id_prov integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  delete from terceros t where t.id_prov = id_prov and t.id_emp = id_emp;
end $$ language plpgsql;

create function proc_edi_prov_ciiu_actualizar(codciiu text, nomciiu text, codusu text, fecact timestamp,
  id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update prov_ciiu ci set nomciiu = nomciiu, codusu = codusu, fecact = fecact
  where ci.id_emp = id_emp and ci.codciiu = codciiu;
  if not found then
    insert into prov_ciiu (id_emp, codciiu, nomciiu, codusu, fecact) values (id_emp, codciiu, nomciiu, codusu, fecact);
  end if;
end $$ language plpgsql;

create function proc_edi_prov_clases_actualizar(codclase text, nomclase text, codusu text, fecact timestamp,
  id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update prov_clases cl set nomclase = nomclase, codusu = codusu, fecact = fecact
  where cl.id_emp = id_emp and cl.codclase = codclase;
  if not found then
    insert into prov_clases (id_emp, codclase, nomclase, codusu, fecact) values (id_emp, codclase, nomclase, codusu, fecact);
  end if;
end $$ language plpgsql;

-- a discount term (codigo) of the third party: days, percentage and whether it is the default one
create function proc_edi_prov_dsctos_actualizar(codigo text, nro_dias integer, porcent numeric,
  predetermi boolean, id_prov integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update prov_dsctos d set nro_dias = nro_dias, porcent = porcent, predetermi = predetermi
  where d.id_prov = id_prov and d.id_emp = id_emp and d.codigo = codigo;
  if not found then
    insert into prov_dsctos (id_emp, id_prov, codigo, nro_dias, porcent, predetermi)
    select id_emp, id_prov, codigo, nro_dias, porcent, predetermi
    where exists (select 1 from terceros t where t.id_prov = id_prov and t.id_emp = id_emp);
  end if;
end $$ language plpgsql;

-- a payment term (codigo) of the third party: days, percentage and whether it is the default one
create function proc_edi_prov_pagos_actualizar(codigo text, nro_dias integer, porcent numeric,
  predetermi boolean, id_prov integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  update prov_pagos p set nro_dias = nro_dias, porcent = porcent, predetermi = predetermi
  where p.id_prov = id_prov and p.id_emp = id_emp and p.codigo = codigo;
  if not found then
    insert into prov_pagos (id_emp, id_prov, codigo, nro_dias, porcent, predetermi)
    select id_emp, id_prov, codigo, nro_dias, porcent, predetermi
    where exists (select 1 from terceros t where t.id_prov = id_prov and t.id_emp = id_emp);
  end if;
end $$ language plpgsql;

-- codgru: a resource group that the third party supplies
create function proc_edi_prov_grupos_actualizar(codgru text, codusu text, id_prov integer, id_emp integer)
returns void as $$
#variable_conflict use_variable
begin
  update prov_grupos g set codusu = codusu where g.id_prov = id_prov and g.id_emp = id_emp and g.codgru = codgru;
  if not found then
    insert into prov_grupos (id_emp, id_prov, codgru, codusu)
    select id_emp, id_prov, codgru, codusu
    where exists (select 1 from terceros t where t.id_prov = id_prov and t.id_emp = id_emp);
  end if;
end $$ language plpgsql;
