set search_path = proc, public;

-- Copies the per-work rows of work origen (resources, phases, currencies, crews, indirect costs and
-- their detail lines, chapters, fronts, APUs and their items, and the budget's rows, as
-- spo_presupuesto_copiar says) into work destino; what destino has under the same code stays as it is.
create function spo_obra_copiar(origen integer, destino integer) returns void as $$
#variable_conflict use_variable
begin
  perform spo_recursos_copia(array(select r.id_recurso from recursos r where r.id_obra = origen), destino, null, '');
  insert into fases (id_emp, id_obra, cod_fase, nom_fase, codusu)
  select d.id_emp, d.id_obra, f.cod_fase, f.nom_fase, f.codusu
  from fases f join centros d on d.id_obra = destino where f.id_obra = origen on conflict do nothing;
  insert into monedas (id_emp, id_obra, codigo, descripcion, tipo, tasa, codusu, fecact)
  select d.id_emp, d.id_obra, m.codigo, m.descripcion, m.tipo, m.tasa, m.codusu, m.fecact
  from monedas m join centros d on d.id_obra = destino where m.id_obra = origen on conflict do nothing;
  insert into cuadrillas (id_emp, id_obra, cod_cuadrilla, nom_cuadrilla, observacion, codusu, fecact)
  select d.id_emp, d.id_obra, q.cod_cuadrilla, q.nom_cuadrilla, q.observacion, q.codusu, q.fecact
  from cuadrillas q join centros d on d.id_obra = destino where q.id_obra = origen on conflict do nothing;
  insert into indirectos_centro (id_emp, id_obra, codnov, pornov, codusu)
  select d.id_emp, d.id_obra, i.codnov, i.pornov, i.codusu
  from indirectos_centro i join centros d on d.id_obra = destino where i.id_obra = origen on conflict do nothing;
  insert into indirectos_centro_det (id_emp, id_obra, codnov, codigo, nombre, unidad, cantidad, disp,
    valor, porcentaje, factor, codusu)
  select d.id_emp, d.id_obra, i.codnov, i.codigo, i.nombre, i.unidad, i.cantidad, i.disp, i.valor,
    i.porcentaje, i.factor, i.codusu
  from indirectos_centro_det i join centros d on d.id_obra = destino where i.id_obra = origen
  on conflict do nothing;
  insert into capitulos (id_emp, id_obra, cod_capitulo, nom_capitulo, tipo, codusu)
  select d.id_emp, d.id_obra, c.cod_capitulo, c.nom_capitulo, c.tipo, c.codusu
  from capitulos c join centros d on d.id_obra = destino where c.id_obra = origen order by c.cod_capitulo
  on conflict do nothing;
  insert into frentes (id_emp, id_obra, cod_frente, nom_frente, canfre, canfre2, canfre3, area, area2, area3, codusu)
  select d.id_emp, d.id_obra, f.cod_frente, f.nom_frente, f.canfre, f.canfre2, f.canfre3, f.area, f.area2,
    f.area3, f.codusu
  from frentes f join centros d on d.id_obra = destino where f.id_obra = origen order by f.cod_frente
  on conflict do nothing;
  perform spo_apus_copia(array(select a.id_apu from apus a where a.id_obra = origen), destino, null, null);
  perform spo_presupuesto_copiar(origen, destino);
end $$ language plpgsql;

-- the phases of every work of the company
create function proc_spo_fases_consulta(id_emp integer) returns setof fases as $$
#variable_conflict use_variable
begin
  return query select * from fases f where f.id_emp = id_emp order by f.cod_fase, f.id_obra;
end $$ language plpgsql;

-- saves the work's phase cod_fase, new or not
create function proc_spo_fases_actualizar(cod_fase text, nom_fase text, codusu text, id_obra integer,
  id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  insert into fases (cod_fase, nom_fase, codusu, id_obra, id_emp) values (cod_fase, nom_fase, codusu, id_obra, id_emp)
  on conflict on constraint fases_pkey do update set nom_fase = excluded.nom_fase, codusu = excluded.codusu;
end $$ language plpgsql;

-- saves the work's currency codigo, new or not
create function proc_spo_monedas_actualizar(codigo text, descripcion text, tipo text, tasa numeric,
  codusu text, fecact timestamp, id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  insert into monedas (codigo, descripcion, tipo, tasa, codusu, fecact, id_obra, id_emp)
  values (codigo, descripcion, tipo, tasa, codusu, fecact, id_obra, id_emp)
  on conflict on constraint monedas_pkey do update set descripcion = excluded.descripcion,
    tipo = excluded.tipo, tasa = excluded.tasa, codusu = excluded.codusu, fecact = excluded.fecact;
end $$ language plpgsql;

-- saves the work's crew cod_cuadrilla, new or not
create function proc_spo_cuadrillas_actualizar(cod_cuadrilla text, nom_cuadrilla text, observacion text,
  fecact timestamp, codusu text, id_obra integer, id_emp integer) returns void as $$
#variable_conflict use_variable
begin
  insert into cuadrillas (cod_cuadrilla, nom_cuadrilla, observacion, fecact, codusu, id_obra, id_emp)
  values (cod_cuadrilla, nom_cuadrilla, observacion, fecact, codusu, id_obra, id_emp)
  on conflict on constraint cuadrillas_pkey do update set nom_cuadrilla = excluded.nom_cuadrilla,
    observacion = excluded.observacion, fecact = excluded.fecact, codusu = excluded.codusu;
end $$ language plpgsql;

create function proc_spo_incidencias_consulta(id_emp integer) returns setof incidencias as $$
#variable_conflict use_variable
begin
  return query select * from incidencias i where i.id_emp = id_emp order by i.codinc;
end $$ language plpgsql;

-- retorno: 1 when saved; 0 when a new incidence's codinc exists in the company
create function proc_spo_incidencias_actualizar(codinc text, nominc text, codusu text, id_emp integer,
  nuevo_reg boolean, out retorno integer) as $$
#variable_conflict use_variable
begin
  if nuevo_reg then
    insert into incidencias (codinc, nominc, codusu, id_emp) values (codinc, nominc, codusu, id_emp)
    on conflict do nothing;
  else
    update incidencias i set nominc = nominc, codusu = codusu where i.id_emp = id_emp and i.codinc = codinc;
  end if;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;

-- retorno: 1 when deleted; 0 when there was none
create function proc_spo_incidencias_eliminar(codinc text, id_emp integer, out retorno integer) as $$
#variable_conflict use_variable
begin
  delete from incidencias i where i.id_emp = id_emp and i.codinc = codinc;
  retorno := case when found then 1 else 0 end;
end $$ language plpgsql;
