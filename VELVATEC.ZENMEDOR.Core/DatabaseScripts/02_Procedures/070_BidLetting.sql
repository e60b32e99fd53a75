-- DBVersion: 5.0
-- BidLetContract.Select: the letting, its bidders' ranking (the engineer's estimate '-EST-' among
-- them) and every bidder's unit prices line by line.
CREATE PROCEDURE [dbo].[BL_SelectContract]
	@contractid VARCHAR(20)
AS
BEGIN
	SET NOCOUNT ON;

	SELECT [ContractID], [Description], [Location], [ProjectNumberAll], [LettingDate]
	FROM [dbo].[BL_Contract] WHERE [ContractID] = @contractid

	SELECT [Rank], [ID], [Name], [TotalBid]
	FROM [dbo].[BL_Bidders] WHERE [ContractID] = @contractid
	ORDER BY [Rank], [ID]

	SELECT [VendorID], [LineNumber], [PayItemCode], [Description], [Units], [Quantity], [Category], [UnitPrice]
	FROM [dbo].[BL_Bids] WHERE [ContractID] = @contractid
	ORDER BY [VendorID], [LineNumber]
END
GO
