-- Schema of MonitoringLog.sdf, the empty log database that MonitorLogDatabase copies on first run.
-- The columns stay in this order: MonitorLogViewer reads them by index.
CREATE TABLE logdata (
    ld_id          INTEGER PRIMARY KEY AUTOINCREMENT,
    ld_date        DATETIME NOT NULL,
    ld_code        INTEGER NOT NULL,
    ld_description NVARCHAR(1000),
    ld_hostname    NVARCHAR(255),
    ld_hostaddress NVARCHAR(255),
    ld_testername  NVARCHAR(255)
);
