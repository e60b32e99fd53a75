-- DBVersion: 5.0
-- User-defined vendors (Vendor.Load, Save, Delete). Insert, update and delete report their outcome
-- through the return value, as Vendor reads it.
CREATE PROCEDURE [dbo].[VENDOR_Select]
	@VendorID VARCHAR(14)
AS
BEGIN
	SET NOCOUNT ON;
	SELECT [ID], [Name], [Address], [City], [State], [Zip], [Contact], [Phone], [Extension], [Fax], [Email], [Inactive],
		[Address2], [Address3]
	FROM [dbo].[Vendor] WHERE [ID] = @VendorID
END
GO

-- 0 inserted, 1 another vendor has that name, 2 that ID exists.
CREATE PROCEDURE [dbo].[VENDOR_Insert]
	@VendorID VARCHAR(14),
	@Name NVARCHAR(100),
	@Address NVARCHAR(100) = NULL,
	@City NVARCHAR(50) = NULL,
	@State NVARCHAR(20) = NULL,
	@Zip NVARCHAR(15) = NULL,
	@Contact NVARCHAR(100) = NULL,
	@Phone NVARCHAR(25) = NULL,
	@Extension NVARCHAR(10) = NULL,
	@Fax NVARCHAR(25) = NULL,
	@Email NVARCHAR(100) = NULL,
	@Address2 NVARCHAR(100) = NULL,
	@Address3 NVARCHAR(100) = NULL
AS
BEGIN
	SET NOCOUNT ON;
	IF EXISTS (SELECT * FROM [dbo].[Vendor] WHERE [Name] = @Name)
		RETURN 1
	IF EXISTS (SELECT * FROM [dbo].[Vendor] WHERE [ID] = @VendorID)
		RETURN 2
	INSERT INTO [dbo].[Vendor] ([ID], [Name], [Address], [City], [State], [Zip], [Contact], [Phone], [Extension], [Fax], [Email],
		[Inactive], [Address2], [Address3])
	VALUES (@VendorID, @Name, @Address, @City, @State, @Zip, @Contact, @Phone, @Extension, @Fax, @Email,
		0, @Address2, @Address3)
	RETURN 0
END
GO

-- 0 updated, 1 another vendor has that name.
CREATE PROCEDURE [dbo].[VENDOR_Update]
	@VendorID VARCHAR(14),
	@Name NVARCHAR(100),
	@Address NVARCHAR(100) = NULL,
	@City NVARCHAR(50) = NULL,
	@State NVARCHAR(20) = NULL,
	@Zip NVARCHAR(15) = NULL,
	@Contact NVARCHAR(100) = NULL,
	@Phone NVARCHAR(25) = NULL,
	@Extension NVARCHAR(10) = NULL,
	@Fax NVARCHAR(25) = NULL,
	@Email NVARCHAR(100) = NULL,
	@Address2 NVARCHAR(100) = NULL,
	@Address3 NVARCHAR(100) = NULL,
	@Inactive BIT = 0
AS
BEGIN
	SET NOCOUNT ON;
	IF EXISTS (SELECT * FROM [dbo].[Vendor] WHERE [Name] = @Name AND [ID] <> @VendorID)
		RETURN 1
	UPDATE [dbo].[Vendor]
	SET [Name] = @Name, [Address] = @Address, [City] = @City, [State] = @State, [Zip] = @Zip, [Contact] = @Contact,
		[Phone] = @Phone, [Extension] = @Extension, [Fax] = @Fax, [Email] = @Email, [Inactive] = @Inactive,
		[Address2] = @Address2, [Address3] = @Address3
	WHERE [ID] = @VendorID
	RETURN 0
END
GO

-- 0 deleted, 1 the vendor has bids or a job.
CREATE PROCEDURE [dbo].[VENDOR_Delete]
	@ID VARCHAR(14)
AS
BEGIN
	SET NOCOUNT ON;
	IF EXISTS (SELECT * FROM [dbo].[Bids] WHERE [BidderID] = @ID)
		OR EXISTS (SELECT * FROM [dbo].[Job] WHERE [VendorID] = @ID)
		RETURN 1
	DELETE FROM [dbo].[Vendor] WHERE [ID] = @ID
	RETURN 0
END
GO
