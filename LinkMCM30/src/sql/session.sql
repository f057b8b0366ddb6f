-- Linker tables of the session database metaphor_sessions30 (the runtime keeps its tables in its own schema).
CREATE TABLE IF NOT EXISTS app_servers (
  app_server_domain VARCHAR(255) NOT NULL DEFAULT '' PRIMARY KEY,
  machine_name VARCHAR(255) NOT NULL DEFAULT '',
  username VARCHAR(255) NOT NULL DEFAULT '',
  password VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS call_log_databases (
  application VARCHAR(128) NOT NULL DEFAULT '' PRIMARY KEY,
  log_db_connection_string TEXT
) DEFAULT CHARSET=utf8mb4;
