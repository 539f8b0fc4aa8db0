-- Tables are kept from one start to the next; the functions are made anew in schema proc.
-- A company's rows go with it, and a work's rows with the work (on delete cascade).
drop schema if exists proc cascade;
create schema proc;
alter database backend set search_path = public, proc;

create table if not exists empresas (
  id_emp serial primary key,
  codcon text, nomemp text, nitemp text, diremp text, ciuemp text, telemp text, faxemp text, repemp text,
  agrupa boolean, agrupa2 boolean, agrupa3 boolean, grancon boolean, regcom boolean, abrcon boolean,
  chk1 boolean, chk2 boolean, chk3 boolean, chk4 boolean, chk5 boolean, chk6 boolean, chk7 boolean,
  chk8 boolean, chk9 boolean, chk10 boolean, chk11 boolean, chk12 boolean, chk13 boolean, chk14 boolean,
  chk16 boolean, chk17 boolean, chk18 boolean, intervento boolean, conttop boolean,
  ivareg numeric, ivasim numeric, ivamat numeric, salmin numeric, rango numeric, rango2 numeric,
  inicial integer, final integer, dias integer, dias2 integer,
  cguno text, concg1 text, concg2 text, concg3 text, rutacg text, rutaco text, rutasp text, rutavi text,
  rutasave text, rutaminuta text, rutafact text, rutaadjunto text, rutaplexos text, rutadatax text,
  logo text, unica text, asociada text, moneda text, trm numeric, codemp2 text, zona text, ciudad text,
  chk19 boolean, id_unica integer
);

create table if not exists proyectos (
  id_proyecto serial primary key,
  id_emp integer not null references empresas on delete cascade,
  cod_proyecto text, nom_proyecto text, logo text, tipo text, codusu text, fecact timestamp
);

create table if not exists centros (
  id_obra serial primary key,
  id_emp integer not null references empresas on delete cascade,
  cod_obra text not null, grupo text, nom_obra text, direcc text, id_propietario integer, observa text,
  ciudad text, codcu text, auxiliar text, bodega text, codbog text, fecpro timestamp, dias numeric,
  porpre numeric, concant boolean, concant2 boolean, concant3 boolean, concant4 boolean, concant5 boolean,
  obrasoc text, autoriza boolean, autoriza2 boolean, incdes boolean, inciva boolean, obrcon boolean,
  obrurb boolean, vis boolean, noaiva boolean, noades boolean, manaiu text, opcred integer, estado integer,
  tipobr integer, cap text, predis boolean, observa2 text, protocolo boolean, color integer, acta boolean,
  fiducia boolean, chkhistorico boolean, chkdevolucion boolean, capbaja text, reteiva boolean,
  temporal boolean, comparativo boolean, vcomparativo numeric, comparativo2 boolean, codusu text,
  id_proyecto integer
);
