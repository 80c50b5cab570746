-- Credenciales de firma y del API de Ralbevel por sucursal y estacion (suc_id=0, est_id=0: valor general).
-- usuario_fe: contraseña del firma.pfx; clave_fe: secreto JWT (32 caracteres o mas).
CREATE TABLE IF NOT EXISTS `estaciones_global_conf` (
  `suc_id` int(11) NOT NULL DEFAULT 0,
  `est_id` int(11) NOT NULL DEFAULT 0,
  `usuario_fe` varchar(200) DEFAULT '',
  `clave_fe` varchar(200) DEFAULT '',
  `api_key` varchar(200) DEFAULT '',
  `ocp_apim_subscription_key` varchar(200) DEFAULT '',
  PRIMARY KEY (`suc_id`,`est_id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_general_ci;
