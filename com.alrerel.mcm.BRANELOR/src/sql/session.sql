-- Session database metaphor_sessions30: the state of the running calls (the BRANELOR runtime).
CREATE TABLE IF NOT EXISTS sessions (
  session_id VARCHAR(64) NOT NULL PRIMARY KEY,
  application VARCHAR(128),
  interface_type VARCHAR(16),
  call_start_date_time DATETIME,
  script_output TEXT,
  is_recognition_on TINYINT,
  event_type VARCHAR(64),
  event_value TEXT,
  turn_number INT,
  turn_end_date_time DATETIME,
  user_input TEXT,
  recognition_confidence DOUBLE,
  recognition_matched TINYINT,
  current_application VARCHAR(128),
  action VARCHAR(32),
  dialog_name VARCHAR(255),
  call_outcome VARCHAR(64),
  n_no_voice_inputs INT DEFAULT 0
);

CREATE TABLE IF NOT EXISTS current_dialog (
  session_id VARCHAR(64) NOT NULL PRIMARY KEY,
  n_no_grammar_matches INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS current_recognition_list (
  session_id VARCHAR(64),
  concept VARCHAR(128),
  grammar_type VARCHAR(16)
);

CREATE TABLE IF NOT EXISTS variable_list (
  session_id VARCHAR(64) NOT NULL,
  application_name VARCHAR(128) NOT NULL,
  variable_name VARCHAR(128) NOT NULL,
  value TEXT,
  value_type VARCHAR(32),
  category VARCHAR(64),
  string_value_audio TEXT,
  nbest INT,
  nbest_value1 TEXT, nbest_confidence1 DOUBLE,
  nbest_value2 TEXT, nbest_confidence2 DOUBLE,
  nbest_value3 TEXT, nbest_confidence3 DOUBLE,
  nbest_value4 TEXT, nbest_confidence4 DOUBLE,
  nbest_value5 TEXT, nbest_confidence5 DOUBLE,
  PRIMARY KEY (session_id, application_name, variable_name)
);

CREATE TABLE IF NOT EXISTS license (
  mcm_license BLOB
);
