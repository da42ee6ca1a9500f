-- The message table that AdMessageList.GetMessageList reads (PostgreSQL).
create table sys_Messages (
    MessageId int generated always as identity primary key,
    MessageName varchar(100) not null,
    MessageNumber int null,
    ClassName varchar(100) null,
    Message varchar(4000) not null,
    CreatedBy int null,
    CreatedOn timestamp null,
    LastModifiedBy int null,
    LastModifiedOn timestamp null
);

-- The rows that GetMessage(list, Exception) looks up by name.
insert into sys_Messages (ClassName, MessageName, Message) values
    ('Exception', 'ArgumentException', 'A value given to the program is not valid.'),
    ('Exception', 'NullReferenceException', 'The program used something that is not there.'),
    ('Exception', 'ArgumentOutOfRangeException', 'A value given to the program is out of range.');
