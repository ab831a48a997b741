-- MD Server database: the database PLANT_DB, a table for each procedure, and the two
-- procedures that DBMssql runs. Run once on the SQL Server:
--   sqlcmd -S <server>,<port> -U sa -P <password> -i NorneRix.sql
-- Each procedure inserts one row (SP_WORKPLAN none when the same row is already there), sets
-- @TotalQuery to the rows written, and leaves @sVal NULL on success or puts the error text in it
-- on failure.

IF DB_ID('PLANT_DB') IS NULL
    CREATE DATABASE PLANT_DB;
GO
USE PLANT_DB;
GO

CREATE TABLE TB_WORKCOUNT (
    seq       INT IDENTITY(1,1) PRIMARY KEY,
    wo_dt     NVARCHAR(20),
    mc_ip     NVARCHAR(15),
    mc_nm     NVARCHAR(50),
    lot_no    NVARCHAR(50),
    wo_cnt    INT,
    bad_cnt   INT,
    total_cnt INT,
    lamp_r    INT,
    lamp_y    INT,
    lamp_g    INT,
    reg_dt    DATETIME DEFAULT GETDATE()
);
GO

CREATE TABLE TB_WORKPLAN (
    seq       INT IDENTITY(1,1) PRIMARY KEY,
    wo_dt     NVARCHAR(20),
    mc_ip     NVARCHAR(15),
    mc_nm     NVARCHAR(50),
    lot_no    NVARCHAR(50),
    wo_cnt    INT,
    reg_dt    DATETIME DEFAULT GETDATE()
);
GO

CREATE PROCEDURE SP_WORKCOUNT
    @wo_dt      NVARCHAR(20) = NULL,
    @mc_ip      NVARCHAR(15) = NULL,
    @mc_nm      NVARCHAR(50) = NULL,
    @lot_no     NVARCHAR(50) = NULL,
    @wo_cnt     INT,
    @bad_cnt    INT,
    @total_cnt  INT,
    @lamp_r     INT,
    @lamp_y     INT,
    @lamp_g     INT,
    @TotalQuery INT OUTPUT,
    @sVal       VARCHAR(200) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        INSERT INTO TB_WORKCOUNT (wo_dt, mc_ip, mc_nm, lot_no, wo_cnt, bad_cnt, total_cnt, lamp_r, lamp_y, lamp_g)
        VALUES (@wo_dt, @mc_ip, @mc_nm, @lot_no, @wo_cnt, @bad_cnt, @total_cnt, @lamp_r, @lamp_y, @lamp_g);
        SET @TotalQuery = @@ROWCOUNT;
        SET @sVal = NULL;
    END TRY
    BEGIN CATCH
        SET @TotalQuery = 0;
        SET @sVal = LEFT(ERROR_MESSAGE(), 200);
    END CATCH
END
GO

CREATE PROCEDURE SP_WORKPLAN
    @wo_dt      NVARCHAR(20) = NULL,
    @mc_ip      NVARCHAR(15) = NULL,
    @mc_nm      NVARCHAR(50) = NULL,
    @lot_no     NVARCHAR(50) = NULL,
    @wo_cnt     INT,
    @TotalQuery INT OUTPUT,
    @sVal       VARCHAR(200) OUTPUT
AS
BEGIN
    SET NOCOUNT ON;
    BEGIN TRY
        -- A plan file that failed part-way is read again from its first line, so a row that
        -- is already here is skipped.
        INSERT INTO TB_WORKPLAN (wo_dt, mc_ip, mc_nm, lot_no, wo_cnt)
        SELECT @wo_dt, @mc_ip, @mc_nm, @lot_no, @wo_cnt
        WHERE NOT EXISTS (SELECT 1 FROM TB_WORKPLAN WHERE wo_dt = @wo_dt AND mc_ip = @mc_ip
                          AND mc_nm = @mc_nm AND lot_no = @lot_no AND wo_cnt = @wo_cnt);
        SET @TotalQuery = @@ROWCOUNT;
        SET @sVal = NULL;
    END TRY
    BEGIN CATCH
        SET @TotalQuery = 0;
        SET @sVal = LEFT(ERROR_MESSAGE(), 200);
    END CATCH
END
GO
