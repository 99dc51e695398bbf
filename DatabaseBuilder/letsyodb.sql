-- The tables of Database\letsyodb.s3db that the player and the Database Builder read and write.
CREATE TABLE IF NOT EXISTS File(File_ID integer primary key autoincrement, Path TEXT, Album TEXT, Rating REAL, Year TEXT, LastWriteTime TEXT);
CREATE TABLE IF NOT EXISTS Artist(Artist_ID integer primary key autoincrement, Name TEXT);
CREATE TABLE IF NOT EXISTS File_Artist(File_ID INTEGER, Artist_ID INTEGER);
CREATE TABLE IF NOT EXISTS Genre(Genre_ID integer primary key autoincrement, Name TEXT);
CREATE TABLE IF NOT EXISTS File_Genre(File_ID INTEGER, Genre_ID INTEGER);
CREATE TABLE IF NOT EXISTS Video(Path TEXT, Category_ID INTEGER);
CREATE TABLE IF NOT EXISTS Video_Category(Category_ID integer primary key autoincrement, Name TEXT);
CREATE TABLE IF NOT EXISTS Movie(Path TEXT, Category_ID INTEGER);
CREATE TABLE IF NOT EXISTS Movie_Category(Category_ID integer primary key autoincrement, Name TEXT);
CREATE TABLE IF NOT EXISTS ResumeFile(Fname TEXT, Location INTEGER);
