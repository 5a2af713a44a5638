-- Database test1 for DurationClient: the Duration assembly, its TimeDuration type, table
-- Durations and a few sample rows. Run from the repository root after the build.
create assembly Duration from 'Duration/bin/Debug/net48/Duration.dll'
go
create type TimeDuration external name Duration.[TimeDuration]
go
create table Durations (Duration TimeDuration)
go
-- Gives DurationClient the assembly's image, which it loads when Duration.dll is not beside it.
create function dbo.GetTimeDurationAssembly()
returns varbinary(max)
as
begin
	return (select f.content from sys.assembly_files f
		join sys.assemblies a on a.assembly_id = f.assembly_id
		where a.name = 'Duration')
end
go
insert into Durations values ('1.02:03:04'), ('-00:10:30'), ('null')
go
