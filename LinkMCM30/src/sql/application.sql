-- Linker tables of an application database (one per application; the runtime keeps its log tables in its own schema).
CREATE TABLE IF NOT EXISTS variable_list (
  application_name VARCHAR(128) NOT NULL DEFAULT '',
  variable_name VARCHAR(128) NOT NULL DEFAULT '',
  category VARCHAR(128) NOT NULL DEFAULT '',
  value_type VARCHAR(128) NOT NULL DEFAULT '',
  value TEXT,
  string_value_audio TEXT,
  is_business_variable TINYINT NOT NULL DEFAULT 0,
  business_variable_validation TEXT,
  validation_range TEXT,
  KEY (application_name, variable_name)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS recognition_list (
  application_name VARCHAR(128) NOT NULL DEFAULT '',
  concept VARCHAR(128) NOT NULL DEFAULT '',
  concept_audio TEXT,
  recognition_language VARCHAR(128) NOT NULL DEFAULT '',
  grammar_method VARCHAR(128) NOT NULL DEFAULT '',
  grammar_syntax VARCHAR(128) NOT NULL DEFAULT '',
  grammar_type VARCHAR(128) NOT NULL DEFAULT '',
  grammar_variable VARCHAR(128) NOT NULL DEFAULT '',
  grammar MEDIUMTEXT,
  grammar_cache_duration INT,
  KEY (application_name, concept)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS dialog_list (
  application_name VARCHAR(128) NOT NULL DEFAULT '',
  dialog_name VARCHAR(255) NOT NULL DEFAULT '',
  bound_variable_list TEXT,
  subject VARCHAR(255) NOT NULL DEFAULT '',
  prompt_list TEXT,
  ignore_user_input TINYINT NOT NULL DEFAULT 0,
  dialog_recognition_list TEXT,
  disable_orient_recognition TINYINT NOT NULL DEFAULT 0,
  KEY (application_name, dialog_name)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS prompt_list (
  application_name VARCHAR(128) NOT NULL DEFAULT '',
  prompt_name VARCHAR(255) NOT NULL DEFAULT '',
  say TEXT,
  say_variable VARCHAR(128) NOT NULL DEFAULT '',
  audio_list TEXT,
  language VARCHAR(128) NOT NULL DEFAULT '',
  text_to_speech VARCHAR(128) NOT NULL DEFAULT '',
  volume VARCHAR(128) NOT NULL DEFAULT '',
  audio_cache_duration INT,
  KEY (application_name, prompt_name)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS script_list (
  application_name VARCHAR(128) NOT NULL DEFAULT '',
  script_name VARCHAR(128) NOT NULL DEFAULT '',
  set_dependent_variable VARCHAR(128) NOT NULL DEFAULT '',
  recognized_goal_list TEXT,
  script_plan MEDIUMTEXT,
  KEY (application_name, script_name)
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS application_list (
  application_name VARCHAR(128) NOT NULL DEFAULT '' PRIMARY KEY,
  orient_grammar MEDIUMTEXT NULL
) DEFAULT CHARSET=utf8mb4;
CREATE TABLE IF NOT EXISTS configuration (
  configuration VARCHAR(64) NOT NULL DEFAULT '' PRIMARY KEY,
  value TEXT
) DEFAULT CHARSET=utf8mb4;
