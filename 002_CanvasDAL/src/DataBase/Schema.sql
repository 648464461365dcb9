-- The tables of a new database, in the shape before the 8.3.0.1 step of DBHelper.UpdateDatabase,
-- which adds the later columns and tables and sets DATABASE_VERSION.
CREATE TABLE Settings (SettingKey TEXT PRIMARY KEY, SettingValue TEXT);
CREATE TABLE Images (ImageID INTEGER PRIMARY KEY, ImageVersion INTEGER, ImageString TEXT);
CREATE TABLE Form (FormID INTEGER, FormVersion INTEGER, FormName TEXT, FormAllowEmail INTEGER, FormUsername TEXT,
    ImageID INTEGER, Status TEXT, FormShowMenu INTEGER, FormEditable INTEGER, FormParentID INTEGER,
    FormWorkFlowID INTEGER, FormRemRecall INTEGER, FormImageSizeMax INTEGER, FormImageQuality INTEGER);
CREATE TABLE AppFolder (FormID INTEGER, FolderID INTEGER, FolderName TEXT);
CREATE TABLE Department (FormID INTEGER, DeptID INTEGER, DeptName TEXT);
CREATE TABLE Section (SecID INTEGER, SecFormID INTEGER, SecIndex INTEGER, SecTypeID INTEGER, SecName TEXT);
CREATE TABLE Sheet (SheetID INTEGER, SheetFormID INTEGER, SheetSecID INTEGER, SheetMultiSecID INTEGER, SheetIndex INTEGER,
    SheetTypeID INTEGER, SheetAllowDuplicates INTEGER, SheetName TEXT, SheetStyle INTEGER, DisplayEntryID INTEGER);
CREATE TABLE Entry (EntryID INTEGER, EntryFormID INTEGER, EntrySheetID INTEGER, EntryTypeID INTEGER, EntryLabel TEXT,
    EntryIndex INTEGER, EntryMin TEXT, EntryMax TEXT, EntryLength INTEGER, EntryMask TEXT, EntryReadOnly INTEGER,
    EntryDefault TEXT, EntryRequired INTEGER, EntryStyle TEXT, EntryReceiptLabel TEXT, EntryVisible INTEGER,
    EntrySourceID INTEGER, EntryRefListID INTEGER, EntryRefColumn TEXT, EntryRefEntryID INTEGER,
    EntryGPSRequired INTEGER, EntryGPSAccuracy INTEGER, EntryGPSTimeout INTEGER);
CREATE TABLE EntryValue (ValueEntryID INTEGER, ValueFormID INTEGER, ValueIndex INTEGER, ValueValue TEXT);
CREATE TABLE Condition (CondID INTEGER, CondFormID INTEGER, CondSheetID INTEGER, CondEntryID INTEGER, CondValue TEXT,
    CondIndex INTEGER, CondOperator INTEGER);
CREATE TABLE EntryCondition (EntryCondID INTEGER, EntryCondFormID INTEGER, EntryCondEntryID INTEGER,
    EntryCondConditionEntryID INTEGER, EntryCondValue TEXT, EntryCondIndex INTEGER, EntryCondOperator INTEGER);
CREATE TABLE Operator (OpID INTEGER, OpFormID INTEGER, OpEntryID INTEGER, OpIndex INTEGER, OpTypeID INTEGER,
    OpOperationValue TEXT, OpOperationTypeID INTEGER, OpOperationEntryID INTEGER);
CREATE TABLE ReferenceList (RefListID INTEGER PRIMARY KEY, RefListVersion TEXT, RefListColumns INTEGER, RefListName TEXT,
    RefListColName1 TEXT, RefListColName2 TEXT, RefListColName3 TEXT, RefListColName4 TEXT, RefListColName5 TEXT,
    RefListColName6 TEXT, RefListColName7 TEXT, RefListColName8 TEXT, RefListColName9 TEXT, RefListColName10 TEXT,
    RefListColName11 TEXT, RefListColName12 TEXT, RefListColName13 TEXT, RefListColName14 TEXT, RefListColName15 TEXT,
    RefListColName16 TEXT, RefListColName17 TEXT, RefListColName18 TEXT, RefListColName19 TEXT, RefListColName20 TEXT,
    RefListColName21 TEXT, RefListColName22 TEXT, RefListColName23 TEXT, RefListColName24 TEXT, RefListColName25 TEXT);
CREATE TABLE ReferenceListColumnData (RefDataListID INTEGER, RefDataColumnIndex INTEGER, RefDataColumnData TEXT);
CREATE TABLE WorkFlow (FlowID INTEGER, FlowFormID INTEGER, FlowVersion INTEGER, FlowInitialState TEXT);
CREATE TABLE WorkFlowHandOff (HandOffID INTEGER, HandOffFlowID INTEGER, HandOffSheetID INTEGER, HandOffStartSheetID INTEGER,
    HandOffStateName TEXT, HandOffCanEdit INTEGER, HandOffCanReject INTEGER, HandOffEmailEntryID INTEGER);
CREATE TABLE WorkFlowHandOffEmail (EmailHandOffID INTEGER, EmailFlowID INTEGER, EmailUserID INTEGER, EmailDisplayText TEXT,
    EmailAddress TEXT);
CREATE TABLE Response (ResponseID TEXT PRIMARY KEY, ResponseName TEXT, ResponseFormID INTEGER, ResponseStatus INTEGER,
    ResponseEmailAddress TEXT, ResponseDT TEXT, ResponseDispatchID INTEGER, ResponseSavedSectionIndex INTEGER,
    ResponseSavedSheetIndex INTEGER, ResponseType INTEGER, ResponseWorkFlowID INTEGER, ResponseHandOffID INTEGER,
    ResponseHandOffUserID INTEGER, ResponseHandOffEmail TEXT, ResponseHandOffRejected INTEGER,
    ResponseHandOffRejectNote TEXT, ResponseHandOffRejectName TEXT, ResponseMasterGUID TEXT, ResponseParentGUID TEXT,
    ResponseDeptID INTEGER, ResponseScheduledAt INTEGER);
CREATE TABLE ResponseData (RespDataID TEXT PRIMARY KEY, RespDataResponseGUID TEXT, RespDataEntryID INTEGER,
    RespDataParentDataID TEXT, RespDataFilename TEXT, RespDataMultiKey TEXT, RespDataContentGUID TEXT, RespDataValue TEXT,
    RespDataBlob TEXT, RespDataIndex INTEGER, RespDataSysValueID INTEGER, RespDataSysParentID INTEGER,
    RespDataDisplayed INTEGER, RespDataContentGUIDTemp TEXT);
CREATE TABLE ResponseDataChunk (RespChunkRespDataID TEXT, RespChunkContentGUID TEXT, RespChunkIndex INTEGER,
    RespChunkLast INTEGER, RespChunkData TEXT, RespChunkResponseGUID TEXT);
CREATE TABLE ResponseMisc (MiscID TEXT, MiscTypeID INTEGER, MiscResponseText TEXT, PRIMARY KEY (MiscID, MiscTypeID));
