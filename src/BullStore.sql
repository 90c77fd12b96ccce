-- The BullStore database: sqlite3 BullStore.mdf < BullStore.sql
CREATE TABLE Hist_Daily (
	[Symbol] VARCHAR(16) NOT NULL,
	[Date] DATETIME NOT NULL,
	[Open] DECIMAL(18,4),
	[High] DECIMAL(18,4),
	[Low] DECIMAL(18,4),
	[Close] DECIMAL(18,4),
	[Volume] DECIMAL(18,0),
	[Value] DECIMAL(18,2),
	[Trades] DECIMAL(18,0),
	PRIMARY KEY ([Symbol],[Date])
);

CREATE TABLE Table_Versions (
	[Table_Name] VARCHAR(64) NOT NULL PRIMARY KEY,
	[Schema_Version] INT NOT NULL
);

CREATE TABLE [Data_Chains] ([Symbol] VARCHAR(16) NOT NULL, [Previous_Symbol] VARCHAR(16) NOT NULL, PRIMARY KEY ([Symbol],[Previous_Symbol]));
INSERT INTO Table_Versions ([Table_Name],[Schema_Version]) VALUES ('Data_Chains',1);
