-- The log table and the two procedures that DAL runs; safe to load again.
CREATE TABLE IF NOT EXISTS ServiceLog (
  log_id INT AUTO_INCREMENT PRIMARY KEY,
  request_uri TEXT,
  request_message LONGTEXT,
  response_message LONGTEXT
);

DROP PROCEDURE IF EXISTS sp_TPA_InsertServiceLog;
DROP PROCEDURE IF EXISTS SP_UpdateLogs;
DELIMITER //
CREATE PROCEDURE sp_TPA_InsertServiceLog(IN RequestUri TEXT, IN RequestMessage LONGTEXT)
BEGIN
  INSERT INTO ServiceLog (request_uri, request_message) VALUES (RequestUri, RequestMessage);
  SELECT LAST_INSERT_ID();
END //
CREATE PROCEDURE SP_UpdateLogs(IN Id INT, IN ResMessage LONGTEXT)
BEGIN
  UPDATE ServiceLog SET response_message = ResMessage WHERE log_id = Id;
END //
DELIMITER ;
