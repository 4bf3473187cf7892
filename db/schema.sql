-- The test database for Debian's MariaDB: run as root, e.g. `mysql < db/schema.sql`.
-- Each MockTestOut* procedure copies inValue to outValue; outValue is OUT, not INOUT, since
-- the ref tests pass the same procedures an InputOutput value that must not be read.
CREATE DATABASE IF NOT EXISTS simplifiedda;
CREATE USER IF NOT EXISTS 'simplifiedda'@'localhost' IDENTIFIED BY 'simplifiedda';
GRANT ALL PRIVILEGES ON simplifiedda.* TO 'simplifiedda'@'localhost';
USE simplifiedda;

DROP TABLE IF EXISTS Product;
CREATE TABLE Product (
	ID INT NOT NULL PRIMARY KEY,
	Name VARCHAR(100) NOT NULL,
	CreateDate DATETIME NOT NULL,
	ModifyDate DATETIME NULL
);
INSERT INTO Product (ID, Name, CreateDate, ModifyDate) VALUES
	(1, 'Product 1', '2010-01-02 10:00:00', NULL),
	(2, 'Product 2', '2010-01-03 11:00:00', '2010-02-03 11:00:00'),
	(3, 'Product 3', '2010-01-04 12:00:00', NULL),
	(4, 'Product 4', '2010-01-05 13:00:00', '2010-02-05 13:00:00'),
	(5, 'Product 5', '2010-01-06 14:00:00', NULL);

DROP PROCEDURE IF EXISTS MockTestOutInt;
DROP PROCEDURE IF EXISTS MockTestOutFloat;
DROP PROCEDURE IF EXISTS MockTestOutLong;
DROP PROCEDURE IF EXISTS MockTestOutShort;
DROP PROCEDURE IF EXISTS MockTestOutDateTime;
DROP PROCEDURE IF EXISTS MockTestOutDecimal;
DROP PROCEDURE IF EXISTS MockTestOutDouble;
DROP PROCEDURE IF EXISTS MockTestOutByte;
DROP PROCEDURE IF EXISTS MockTestOutBool;
DROP PROCEDURE IF EXISTS MockTestOutString;
DROP PROCEDURE IF EXISTS MockTestOutGuid;
DROP PROCEDURE IF EXISTS MockTestOutByteArray;
DROP PROCEDURE IF EXISTS MockTestOutXml;
DROP PROCEDURE IF EXISTS MockTest2ResultsOfStrings;
DROP PROCEDURE IF EXISTS ReadData;
DROP PROCEDURE IF EXISTS MockTestScalarBool;
DROP FUNCTION IF EXISTS MockTestReturnValue;

DELIMITER //

-- MockTestOutInt and MockTestOutString also return inValue as a one-column row.
CREATE PROCEDURE MockTestOutInt(IN inValue INT, OUT outValue INT)
BEGIN
	SET outValue = inValue;
	SELECT inValue;
END //

CREATE PROCEDURE MockTestOutFloat(IN inValue FLOAT, OUT outValue FLOAT)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutLong(IN inValue BIGINT, OUT outValue BIGINT)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutShort(IN inValue SMALLINT, OUT outValue SMALLINT)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutDateTime(IN inValue DATETIME, OUT outValue DATETIME)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutDecimal(IN inValue DECIMAL(19,9), OUT outValue DECIMAL(19,9))
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutDouble(IN inValue DOUBLE, OUT outValue DOUBLE)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutByte(IN inValue TINYINT UNSIGNED, OUT outValue TINYINT UNSIGNED)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutBool(IN inValue BOOLEAN, OUT outValue BOOLEAN)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutString(IN inValue TEXT, OUT outValue TEXT)
BEGIN
	SET outValue = inValue;
	SELECT inValue;
END //

CREATE PROCEDURE MockTestOutGuid(IN inValue CHAR(36), OUT outValue CHAR(36))
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutByteArray(IN inValue BLOB, OUT outValue BLOB)
	SET outValue = inValue //

CREATE PROCEDURE MockTestOutXml(IN inValue TEXT, OUT outValue TEXT)
	SET outValue = inValue //

-- Two result sets of one row each.
CREATE PROCEDURE MockTest2ResultsOfStrings(IN inValue1 TEXT, IN inValue2 TEXT)
BEGIN
	SELECT inValue1;
	SELECT inValue2;
END //

CREATE PROCEDURE ReadData()
	SELECT ID, Name, CreateDate, ModifyDate FROM Product ORDER BY ID //

-- No row at all when useNull is true, so ExecuteScalar gives null.
CREATE PROCEDURE MockTestScalarBool(IN inValue BOOLEAN, IN useNull BOOLEAN)
BEGIN
	IF NOT useNull THEN
		SELECT inValue;
	END IF;
END //

-- A procedure has no return value but a function has: called as a procedure with a
-- ReturnValue parameter, its result fills that parameter.
CREATE FUNCTION MockTestReturnValue(inValue INT) RETURNS INT DETERMINISTIC
	RETURN inValue * 2 //

DELIMITER ;
