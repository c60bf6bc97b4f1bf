-- The machines table that the Settings window lists; create it in the production database.
CREATE TABLE machines (
    id int NOT NULL PRIMARY KEY,
    name nvarchar(100) NOT NULL
);
