-- Schema of the editor's own database: the single-user lock, per-user application folders
-- and the phone-recording status the recording service writes.
CREATE DATABASE IF NOT EXISTS mcm_editor;
USE mcm_editor;

-- One row, the current owner (no key: read whole, then inserted or updated without WHERE).
CREATE TABLE IF NOT EXISTS user_log (
  user_name VARCHAR(255),
  ip_address VARCHAR(64),
  date_time_last_active DATETIME
);

-- Optional: an absolute application folder per user instead of <Home>\applications.
CREATE TABLE IF NOT EXISTS user_config (
  username VARCHAR(255) PRIMARY KEY,
  application_directory VARCHAR(1024)
);

-- Keyed by the number's digits: call_initiated, then success (status_text = the wav path) or error.
CREATE TABLE IF NOT EXISTS phone_recording_status (
  phone_number VARCHAR(32) PRIMARY KEY,
  status_type VARCHAR(32),
  status_text VARCHAR(1024)
);
