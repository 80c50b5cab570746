-- Point-of-sale stand-in: the database, the user of Config_estac.ini and the operacion_fe_par table
-- that the point of sale fills before it starts TorroNia (TorroNia creates operacion_fe itself).
CREATE DATABASE IF NOT EXISTS welvoria;
CREATE USER IF NOT EXISTS 'torronia'@'localhost' IDENTIFIED BY 'torronia';
CREATE USER IF NOT EXISTS 'torronia'@'127.0.0.1' IDENTIFIED BY 'torronia';
GRANT ALL ON welvoria.* TO 'torronia'@'localhost';
GRANT ALL ON welvoria.* TO 'torronia'@'127.0.0.1';
USE welvoria;
CREATE TABLE IF NOT EXISTS operacion_fe_par (
  autoinc int(11) NOT NULL AUTO_INCREMENT, suc_id int(11) DEFAULT 0, e_id int(11) DEFAULT 0,
  op_fecha datetime DEFAULT NULL, flag_debug int(11) DEFAULT 0, op_id_esp varchar(20) DEFAULT ' ',
  op_id_fin varchar(20) DEFAULT ' ', op_tip_op varchar(2) DEFAULT ' ', op_id_rel varchar(120) DEFAULT ' ',
  file_json varchar(100) DEFAULT ' ', PRIMARY KEY (autoinc), UNIQUE KEY Master_key (suc_id, e_id));
