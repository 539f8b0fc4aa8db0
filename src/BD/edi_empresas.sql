set search_path = proc, public;

create function proc_edi_empresas_select() returns setof empresas as $$
begin
  return query select * from empresas e order by e.id_emp;
end $$ language plpgsql;

-- retorno: the new id_emp, or the id_emp updated; a new company with id_unica 0 is its own unica
create function proc_edi_empresas_actualizar(codcon text, nomemp text, nitemp text, diremp text, ciuemp text,
  telemp text, faxemp text, repemp text, agrupa boolean, agrupa2 boolean, agrupa3 boolean, grancon boolean,
  regcom boolean, abrcon boolean, chk1 boolean, chk2 boolean, chk3 boolean, chk4 boolean, chk5 boolean,
  chk6 boolean, chk7 boolean, chk8 boolean, chk9 boolean, chk10 boolean, chk11 boolean, chk12 boolean,
  chk13 boolean, chk14 boolean, chk16 boolean, chk17 boolean, chk18 boolean, intervento boolean,
  conttop boolean, ivareg numeric, ivasim numeric, ivamat numeric, salmin numeric, rango numeric,
  rango2 numeric, inicial integer, final integer, dias integer, dias2 integer, cguno text, concg1 text,
  concg2 text, concg3 text, rutacg text, rutaco text, rutasp text, rutavi text, rutasave text,
  rutaminuta text, rutafact text, rutaadjunto text, rutaplexos text, rutadatax text, logo text,
  unica text, asociada text, moneda text, trm numeric, codemp2 text, zona text, ciudad text,
  chk19 boolean, id_emp integer, id_unica integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  if id_emp = 0 then
    insert into empresas (codcon, nomemp, nitemp, diremp, ciuemp, telemp, faxemp, repemp, agrupa, agrupa2,
      agrupa3, grancon, regcom, abrcon, chk1, chk2, chk3, chk4, chk5, chk6, chk7, chk8, chk9, chk10, chk11,
      chk12, chk13, chk14, chk16, chk17, chk18, intervento, conttop, ivareg, ivasim, ivamat, salmin, rango,
      rango2, inicial, final, dias, dias2, cguno, concg1, concg2, concg3, rutacg, rutaco, rutasp, rutavi,
      rutasave, rutaminuta, rutafact, rutaadjunto, rutaplexos, rutadatax, logo, unica, asociada, moneda,
      trm, codemp2, zona, ciudad, chk19, id_unica)
    values (codcon, nomemp, nitemp, diremp, ciuemp, telemp, faxemp, repemp, agrupa, agrupa2,
      agrupa3, grancon, regcom, abrcon, chk1, chk2, chk3, chk4, chk5, chk6, chk7, chk8, chk9, chk10, chk11,
      chk12, chk13, chk14, chk16, chk17, chk18, intervento, conttop, ivareg, ivasim, ivamat, salmin, rango,
      rango2, inicial, final, dias, dias2, cguno, concg1, concg2, concg3, rutacg, rutaco, rutasp, rutavi,
      rutasave, rutaminuta, rutafact, rutaadjunto, rutaplexos, rutadatax, logo, unica, asociada, moneda,
      trm, codemp2, zona, ciudad, chk19, nullif(id_unica, 0))
    returning empresas.id_emp into retorno;
    update empresas e set id_unica = retorno where e.id_emp = retorno and e.id_unica is null;
  else
    update empresas e set codcon = codcon, nomemp = nomemp, nitemp = nitemp, diremp = diremp,
      ciuemp = ciuemp, telemp = telemp, faxemp = faxemp, repemp = repemp, agrupa = agrupa,
      agrupa2 = agrupa2, agrupa3 = agrupa3, grancon = grancon, regcom = regcom, abrcon = abrcon,
      chk1 = chk1, chk2 = chk2, chk3 = chk3, chk4 = chk4, chk5 = chk5, chk6 = chk6, chk7 = chk7,
      chk8 = chk8, chk9 = chk9, chk10 = chk10, chk11 = chk11, chk12 = chk12, chk13 = chk13,
      chk14 = chk14, chk16 = chk16, chk17 = chk17, chk18 = chk18, intervento = intervento,
      conttop = conttop, ivareg = ivareg, ivasim = ivasim, ivamat = ivamat, salmin = salmin,
      rango = rango, rango2 = rango2, inicial = inicial, final = final, dias = dias, dias2 = dias2,
      cguno = cguno, concg1 = concg1, concg2 = concg2, concg3 = concg3, rutacg = rutacg,
      rutaco = rutaco, rutasp = rutasp, rutavi = rutavi, rutasave = rutasave, rutaminuta = rutaminuta,
      rutafact = rutafact, rutaadjunto = rutaadjunto, rutaplexos = rutaplexos, rutadatax = rutadatax,
      logo = logo, unica = unica, asociada = asociada, moneda = moneda, trm = trm, codemp2 = codemp2,
      zona = zona, ciudad = ciudad, chk19 = chk19, id_unica = id_unica
    where e.id_emp = id_emp;
    retorno := case when found then id_emp else 0 end;
  end if;
end $$ language plpgsql;

-- retorno: 1 when the company, and with it all of its rows, was deleted; 0 when there was none
create function proc_edi_empresas_delete(id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  delete from empresas t where t.id_emp = id_emp;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- Copies into company id_empD, from the company that its id_unica names, the groups, lines,
-- incidences and indirect costs (with what they apply over) whose code it lacks, and the base
-- centro's rows (spo_obra_copiar). retorno: 1, or 0 when id_unica names no other company
create function proc_edi_empresas_copiar(id_empD integer, codusu text, out retorno integer) as $$
#variable_conflict use_variable
declare
  o integer;
begin
  select e.id_unica into o from empresas e where e.id_emp = id_empD and e.id_unica <> id_empD;
  retorno := case when o is null then 0 else 1 end;
  insert into grupos (id_emp, cod_grupo, nom_grupo, tipo, codusu)
  select id_empD, g.cod_grupo, g.nom_grupo, g.tipo, codusu from grupos g where g.id_emp = o on conflict do nothing;
  insert into lineas (id_emp, cod_linea, nom_linea, cod_grupo, codusu)
  select id_empD, l.cod_linea, l.nom_linea, l.cod_grupo, codusu from lineas l where l.id_emp = o on conflict do nothing;
  insert into incidencias (id_emp, codinc, nominc, codusu)
  select id_empD, i.codinc, i.nominc, codusu from incidencias i where i.id_emp = o on conflict do nothing;
  insert into indirectos (id_emp, codnov, nomnov, tipnov, valnov, forope, codusu)
  select id_empD, i.codnov, i.nomnov, i.tipnov, i.valnov, i.forope, codusu
  from indirectos i where i.id_emp = o on conflict do nothing;
  insert into indirectos_det (id_emp, codnov, novapl, codusu)
  select id_empD, d.codnov, d.novapl, codusu from indirectos_det d where d.id_emp = o on conflict do nothing;
  perform spo_obra_copiar((select c.id_obra from centros c where c.id_emp = o and c.cod_obra = '000'),
    (select c.id_obra from centros c where c.id_emp = id_empD and c.cod_obra = '000'));
end $$ language plpgsql;
