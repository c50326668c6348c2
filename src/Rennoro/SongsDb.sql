-- Schema of the song database (SongsDb.sdf) for the SQLite stand-in of SQL Server CE.
-- The code never creates its tables: make the file with `sqlite3 SongsDb.sdf < SongsDb.sql`.
-- Columns and lengths are those Database.cs reads and writes; text compares ignore case, as in SQL CE.
CREATE TABLE songs (
	filename NVARCHAR(250) COLLATE NOCASE,
	onlyFilename NVARCHAR(100) COLLATE NOCASE,
	title NVARCHAR(100) COLLATE NOCASE,
	artist NVARCHAR(100) COLLATE NOCASE,
	genre NVARCHAR(100) COLLATE NOCASE,
	author NVARCHAR(100) COLLATE NOCASE,
	DriveName NVARCHAR(100) COLLATE NOCASE,
	lastModify DATETIME,
	format INT DEFAULT 0,
	bpm INT DEFAULT 0,
	[key] NVARCHAR(100) COLLATE NOCASE,
	marker BIT DEFAULT 0
);
CREATE TABLE artists (
	name NVARCHAR(255) COLLATE NOCASE,
	format INT DEFAULT 0,
	count INT DEFAULT 0
);
CREATE TABLE genres (
	name NVARCHAR(255) COLLATE NOCASE,
	format INT DEFAULT 0,
	count INT DEFAULT 0
);
CREATE TABLE markers (
	nome NVARCHAR(255) COLLATE NOCASE
);
CREATE TABLE bordero (
	titolo NVARCHAR(255) COLLATE NOCASE,
	autore NVARCHAR(255) COLLATE NOCASE,
	nomefile NVARCHAR(255) COLLATE NOCASE,
	data DATETIME
);
CREATE INDEX paths ON songs (filename);
CREATE INDEX index_artists ON songs (artist);
CREATE INDEX index_genres ON songs (genre);
