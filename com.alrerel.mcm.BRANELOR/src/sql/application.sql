-- Call log tables of one application database (the BRANELOR runtime), beside the tables of the linker.
CREATE TABLE IF NOT EXISTS event_log (
  date_time DATETIME,
  event TEXT
);

CREATE TABLE IF NOT EXISTS call_sessions (
  session_id VARCHAR(64) NOT NULL PRIMARY KEY,
  call_start_date_time DATETIME,
  call_duration INT DEFAULT 0,
  call_outcome VARCHAR(64),
  last_turn_number INT DEFAULT 0
);

CREATE TABLE IF NOT EXISTS call_session_turns (
  session_id VARCHAR(64),
  turn_number INT,
  turn_start_date_time DATETIME,
  turn_duration INT,
  dialog_name VARCHAR(255),
  script_output TEXT,
  is_recognition_on TINYINT,
  recognition_matched TINYINT,
  n_best INT,
  user_input0 TEXT, recognition_confidence0 DOUBLE,
  user_input1 TEXT, recognition_confidence1 DOUBLE,
  user_input2 TEXT, recognition_confidence2 DOUBLE,
  user_input3 TEXT, recognition_confidence3 DOUBLE,
  user_input4 TEXT, recognition_confidence4 DOUBLE,
  n_no_voice_inputs INT,
  n_no_grammar_matches INT,
  no_user_input TINYINT,
  no_recognition TINYINT
);

CREATE TABLE IF NOT EXISTS call_session_events (
  session_id VARCHAR(64),
  turn_number INT,
  application VARCHAR(128),
  previous_dialog VARCHAR(255),
  event_date_time DATETIME,
  event_type VARCHAR(64),
  event_value TEXT
);

CREATE TABLE IF NOT EXISTS call_statistics (
  application_start_date_time DATETIME,
  application_end_date_time DATETIME,
  total_calls INT NOT NULL DEFAULT 0,
  total_call_duration INT NOT NULL DEFAULT 0,
  average_call_duration INT NOT NULL DEFAULT 0,
  completed_calls INT NOT NULL DEFAULT 0,
  caller_hung_up_calls INT NOT NULL DEFAULT 0,
  application_abort_transferred_calls INT NOT NULL DEFAULT 0,
  caller_abort_transferred_calls INT NOT NULL DEFAULT 0,
  caller_dialog_transferred_calls INT NOT NULL DEFAULT 0,
  caller_stopped_talking_calls INT NOT NULL DEFAULT 0,
  internal_error_calls INT NOT NULL DEFAULT 0,
  completed_percent DOUBLE,
  caller_hung_up_percent DOUBLE,
  application_abort_transferred_percent DOUBLE,
  caller_abort_transferred_percent DOUBLE,
  caller_dialog_transferred_percent DOUBLE,
  caller_stopped_talking_percent DOUBLE,
  internal_error_percent DOUBLE
);
