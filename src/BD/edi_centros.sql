set search_path = proc, public;

create function proc_edi_centros_consulta(id_emp integer) returns setof centros as $$
#variable_conflict use_variable
begin
  return query select * from centros c where c.id_emp = id_emp order by c.cod_obra;
end $$ language plpgsql;

-- opcion 1: the work id_obra; any other: the company's works but its base centro "000"
create function proc_edi_centros_consultas(opcion text, id_obra integer, id_emp integer, codusu text)
returns setof centros as $$
#variable_conflict use_variable
begin
  return query select * from centros c
    where c.id_emp = id_emp and (case when opcion = '1' then c.id_obra = id_obra else c.cod_obra <> '000' end)
    order by c.cod_obra;
end $$ language plpgsql;

-- retorno: the new id_obra, or the id_obra updated; 0 when a new work's cod_obra exists in the company
create function proc_edi_centros_actualizar(
  cod_obra text, grupo text, nom_obra text, direcc text, id_propietario integer, observa text,
  ciudad text, codcu text, auxiliar text, bodega text, codbog text, fecpro timestamp, dias numeric,
  porpre numeric, concant boolean, concant2 boolean, concant3 boolean, concant4 boolean,
  concant5 boolean, obrasoc text, autoriza boolean, autoriza2 boolean, incdes boolean,
  inciva boolean, obrcon boolean, obrurb boolean, vis boolean, noaiva boolean, noades boolean,
  manaiu text, opcred integer, estado integer, tipobr integer, cap text, predis boolean,
  observa2 text, protocolo boolean, color integer, acta boolean, fiducia boolean,
  chkhistorico boolean, chkdevolucion boolean, capbaja text, reteiva boolean, temporal boolean,
  comparativo boolean, vcomparativo numeric, comparativo2 boolean, codusu text, id_obra integer,
  id_proyecto integer, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  if id_obra = 0 then
    if exists (select 1 from centros c where c.id_emp = id_emp and c.cod_obra = cod_obra) then
      retorno := 0;
      return;
    end if;
    insert into centros (cod_obra, grupo, nom_obra, direcc, id_propietario, observa, ciudad, codcu, auxiliar, bodega,
    codbog, fecpro, dias, porpre, concant, concant2, concant3, concant4, concant5, obrasoc,
    autoriza, autoriza2, incdes, inciva, obrcon, obrurb, vis, noaiva, noades, manaiu, opcred,
    estado, tipobr, cap, predis, observa2, protocolo, color, acta, fiducia, chkhistorico,
    chkdevolucion, capbaja, reteiva, temporal, comparativo, vcomparativo, comparativo2, codusu,
    id_proyecto, id_emp)
    values (cod_obra, grupo, nom_obra, direcc, id_propietario, observa, ciudad, codcu, auxiliar, bodega,
    codbog, fecpro, dias, porpre, concant, concant2, concant3, concant4, concant5, obrasoc,
    autoriza, autoriza2, incdes, inciva, obrcon, obrurb, vis, noaiva, noades, manaiu, opcred,
    estado, tipobr, cap, predis, observa2, protocolo, color, acta, fiducia, chkhistorico,
    chkdevolucion, capbaja, reteiva, temporal, comparativo, vcomparativo, comparativo2, codusu,
    id_proyecto, id_emp)
    returning centros.id_obra into retorno;
  else
    update centros c set cod_obra = cod_obra, grupo = grupo, nom_obra = nom_obra, direcc = direcc,
      id_propietario = id_propietario, observa = observa, ciudad = ciudad, codcu = codcu,
      auxiliar = auxiliar, bodega = bodega, codbog = codbog, fecpro = fecpro, dias = dias,
      porpre = porpre, concant = concant, concant2 = concant2, concant3 = concant3,
      concant4 = concant4, concant5 = concant5, obrasoc = obrasoc, autoriza = autoriza,
      autoriza2 = autoriza2, incdes = incdes, inciva = inciva, obrcon = obrcon, obrurb = obrurb,
      vis = vis, noaiva = noaiva, noades = noades, manaiu = manaiu, opcred = opcred,
      estado = estado, tipobr = tipobr, cap = cap, predis = predis, observa2 = observa2,
      protocolo = protocolo, color = color, acta = acta, fiducia = fiducia,
      chkhistorico = chkhistorico, chkdevolucion = chkdevolucion, capbaja = capbaja,
      reteiva = reteiva, temporal = temporal, comparativo = comparativo,
      vcomparativo = vcomparativo, comparativo2 = comparativo2, codusu = codusu,
      id_proyecto = id_proyecto
    where c.id_obra = id_obra and c.id_emp = id_emp;
    retorno := case when found then id_obra else 0 end;
  end if;
end $$ language plpgsql;

create function proc_edi_centros_eliminar(id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  delete from centros c where c.id_obra = id_obra and c.id_emp = id_emp;
end $$ language plpgsql;

-- retorno: the new id_obra; 0 when there is no such work or cod_obraD exists in company id_empD
create function proc_edi_centros_copiar(id_obraO integer, cod_obraD text, nom_obraD text, id_emp integer,
  id_empD integer, codusu text, out retorno integer) as $$
#variable_conflict use_variable
begin
  retorno := 0;
  if exists (select 1 from centros c where c.id_emp = id_empD and c.cod_obra = cod_obraD) then
    return;
  end if;
  insert into centros (id_emp, cod_obra, nom_obra, codusu, grupo, direcc, id_propietario, observa, ciudad, codcu, auxiliar, bodega, codbog, fecpro, dias,
    porpre, concant, concant2, concant3, concant4, concant5, obrasoc, autoriza, autoriza2, incdes,
    inciva, obrcon, obrurb, vis, noaiva, noades, manaiu, opcred, estado, tipobr, cap, predis,
    observa2, protocolo, color, acta, fiducia, chkhistorico, chkdevolucion, capbaja, reteiva,
    temporal, comparativo, vcomparativo, comparativo2, id_proyecto, programa)
  select id_empD, cod_obraD, nom_obraD, codusu, c.grupo, c.direcc, c.id_propietario, c.observa, c.ciudad, c.codcu, c.auxiliar, c.bodega,
    c.codbog, c.fecpro, c.dias, c.porpre, c.concant, c.concant2, c.concant3, c.concant4, c.concant5,
    c.obrasoc, c.autoriza, c.autoriza2, c.incdes, c.inciva, c.obrcon, c.obrurb, c.vis, c.noaiva,
    c.noades, c.manaiu, c.opcred, c.estado, c.tipobr, c.cap, c.predis, c.observa2, c.protocolo,
    c.color, c.acta, c.fiducia, c.chkhistorico, c.chkdevolucion, c.capbaja, c.reteiva, c.temporal,
    c.comparativo, c.vcomparativo, c.comparativo2, c.id_proyecto, c.programa
  from centros c where c.id_obra = id_obraO and c.id_emp = id_emp
  returning centros.id_obra into retorno;
  perform spo_obra_copiar(id_obraO, retorno);
  retorno := coalesce(retorno, 0);
end $$ language plpgsql;
