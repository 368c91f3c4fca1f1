/*
 * Gives the admin UI one typed method per server operation, so pages ask for data and actions by
 * name instead of building HTTP requests themselves. Almost every method hands its endpoint and
 * payload to PostAsync, which posts through the shared HttpClientService and returns the Result<T>
 * it yields, wrapped in a loading scope from ILoadingService unless that service reports
 * suppression. Reads use POST as well: the body is a bare id, type string, search term or request
 * model, or an empty object when the endpoint takes no input. Profile image upload and download
 * are the exceptions: they build their own requests on a client from IHttpClientFactory, send
 * multipart form data or a GET, and handle parsing and failure locally without a loading scope.
 * The class keeps no state beyond its three injected services, so it imposes no order on its
 * calls.
 */
using Domain.Features.AuthFeatures;
using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;
using Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;
using Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures;
using Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;
using Domain.Features.InventoryFeatures.RmAdjustmentFeatures;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Domain.Features.MasterSetupFeatures.AgentSetupFeatures;
using Domain.Features.SalesFeatures.SaleInvoiceFeatures;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.NrcFeatures;
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Domain.Features.MasterSetupFeatures.PricingTermFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using Domain.Features.MasterSetupFeatures.SupplierFeatures;
using Domain.Features.MasterSetupFeatures.TownshipListFeatures;
using Domain.Features.UserProfileFeatures;
using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Shared.Services.ApiServices;
using Shared.Enums;
using Shared.Models;
using System.Threading.Tasks;
using SmartLedgerAPP.Api;
using System.Net.Http;
using SmartLedgerAPP.Services;

namespace Admin.App.Apis
{
    /// <summary>
    /// Admin.App UI just call functions here, not touch HttpClientService directly.
    /// </summary>
    public class ApiService
    {
        /// <summary>
        /// Performs the JSON calls for PostAsync; every wrapper method reaches the server through
        /// its Execute method with EnumHttpMethod.Post, so request serialization and response
        /// parsing for those calls live there, not in this class.
        /// </summary>
        private readonly HttpClientService _httpClient;
        /// <summary>
        /// Used only by the profile image upload and download, which build raw HttpClient requests
        /// outside HttpClientService; both ask for the client registered under the literal name
        /// "IHttpClientFactory", so they share whatever configuration that registration carries.
        /// </summary>
        private readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Supplies the loading scopes PostAsync opens; its IsSuppressed flag lets a caller run a
        /// batch of requests without each one starting its own scope.
        /// </summary>
        private readonly ILoadingService _loading;

        /// <summary>
        /// The three services are stored as given with no null checks, so a missing registration
        /// shows up only when the first call touches that field.
        /// </summary>
        public ApiService(HttpClientService httpClient, IHttpClientFactory httpClientFactory, ILoadingService loading)
        {
            _httpClient = httpClient;
            _httpClientFactory = httpClientFactory;
            _loading = loading;
        }

        /// <summary>
        /// Every API must be associated with a loading scope,
        /// wherever it is called.
        /// </summary>
        public async Task<Result<T>> PostAsync<T>(string endpoint, object payload)
        {
            // IsSuppressed is read once per call. When it is true no scope is begun and
            // loadingScope stays null; otherwise Begin returns a disposable scope that stays open
            // for the whole request, including the awaited Execute below.
            var loadingScope = _loading.IsSuppressed ? null : _loading.Begin();
            // The call is awaited inside the try rather than its task returned, so the finally
            // block runs only after the response has arrived; returning the task directly would
            // close the loading scope while the request was still in flight.
            try
            {
                // POST:{endpoint} via HttpClientService
                return await _httpClient.Execute<T>(EnumHttpMethod.Post, endpoint, payload);
            }
            finally
            {
                // Runs whether Execute returns or throws, so a failed request cannot leave a
                // loading scope open; the null-conditional covers the suppressed case where no
                // scope was begun. An exception from Execute still propagates to the caller once
                // the scope is disposed, because there is no catch here.
                loadingScope?.Dispose();
            }
        }


        /// <summary>
        /// The login model is posted unchanged; the reply type LoginResponseModel is the same one
        /// RefreshSession returns, so both can feed the same session-handling code.
        /// </summary>
        public Task<Result<LoginResponseModel>> Login(LoginRequestModel reqModel)
            => PostAsync<LoginResponseModel>(ApiEndpoints.Login, reqModel);

        /// <summary>
        /// Wraps the bare refresh token in a RefreshTokenRequestModel before posting, so callers
        /// pass only the string.
        /// </summary>
        public Task<Result<LoginResponseModel>> RefreshSession(string refreshToken)
            => PostAsync<LoginResponseModel>(
                ApiEndpoints.RefreshToken,
                new RefreshTokenRequestModel
                {
                    RefreshToken = refreshToken
                });

        /// <summary>
        /// The refresh token goes inside a LogoutRequestModel; the Result&lt;bool&gt; only reports
        /// the server's answer, and nothing is cleared locally because this class holds no session
        /// data.
        /// </summary>
        public Task<Result<bool>> Logout(string refreshToken)
            => PostAsync<bool>(
                ApiEndpoints.Logout,
                new LogoutRequestModel
                {
                    RefreshToken = refreshToken
                });

        /// <summary>
        /// The prefix string itself is the whole payload, not a field of a model; the Result
        /// carries the next code as a string.
        /// </summary>
        public Task<Result<string>> GetNextSerialCode(string prefix)
            => PostAsync<string>(ApiEndpoints.SerialGetNextCode, prefix);

        /// <summary>
        /// The long user id is posted as the raw body; the two update calls below reply with the
        /// same UserProfileResponseModel.
        /// </summary>
        public Task<Result<UserProfileResponseModel>> GetUserProfile(long userId)
            => PostAsync<UserProfileResponseModel>(ApiEndpoints.GetUserProfile, userId);

        public Task<Result<UserProfileResponseModel>> UpdateUserProfile(UpdateProfileRequestModel reqModel)
            => PostAsync<UserProfileResponseModel>(ApiEndpoints.UpdateUserProfile, reqModel);

        /// <summary>
        /// Like the profile update, this returns a UserProfileResponseModel rather than a bool, so
        /// success is read from the Result itself.
        /// </summary>
        public Task<Result<UserProfileResponseModel>> UpdateUserPassword(UpdatePasswordRequestModel reqModel)
            => PostAsync<UserProfileResponseModel>(ApiEndpoints.UpdateUserPassword, reqModel);

        /// <summary>
        /// Bypasses PostAsync and HttpClientService to send multipart form data, so no loading
        /// scope is opened for this call. Every exception thrown while building, sending or reading
        /// the request is caught and turned into a SystemError Result carrying the exception
        /// message, so callers always get a Result back instead of an exception.
        /// </summary>
        public async Task<Result<UserProfileResponseModel>> UploadUserProfileImage(
            long userId,
            System.IO.Stream imageStream,
            string fileName,
            string contentType)
        {
            try
            {
                // A client is taken from the factory on each call under the same name the image
                // download uses.
                var httpClient = _httpClientFactory.CreateClient("IHttpClientFactory");
                // The using disposes the multipart body when the method exits, and disposing it
                // disposes its parts, including the StreamContent over imageStream, so the
                // caller's stream is closed afterwards and should not be reused.
                using var content = new MultipartFormDataContent();
                // The user id travels as a plain text form field named "request"; together with
                // "imageFile" below, these form field names are part of the request contract with
                // the upload endpoint.
                content.Add(new StringContent(userId.ToString()), "request");

                // StreamContent reads from the stream's current position when the request is sent,
                // so a caller that has already read from the stream has to rewind it first or only
                // the remainder is uploaded.
                var fileContent = new StreamContent(imageStream);
                // A null, empty or whitespace contentType falls back to application/octet-stream.
                // A non-blank value that is not a valid media type makes MediaTypeHeaderValue
                // throw, which the catch below reports as a SystemError.
                fileContent.Headers.ContentType =
                    new System.Net.Http.Headers.MediaTypeHeaderValue(
                        string.IsNullOrWhiteSpace(contentType)
                            ? "application/octet-stream"
                            : contentType);
                // fileName is sent as the part's file name, under the field name imageFile.
                content.Add(fileContent, "imageFile", fileName);

                // The body is read whatever the HTTP status, so a Result envelope that the server
                // returns with an error status still reaches the caller as parsed.
                var response = await httpClient.PostAsync(ApiEndpoints.UploadUserProfileImage, content);
                var responseText = await response.Content.ReadAsStringAsync();
                // ToObject turns the whole envelope into Result<UserProfileResponseModel>; when it
                // yields null, for example on an empty body, the fallback SystemError with a fixed
                // message is returned instead.
                return responseText.ToObject<Result<UserProfileResponseModel>>()
                       ?? Result<UserProfileResponseModel>.SystemError("Profile image upload response could not be parsed.", null);
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the data part of the Result is null.
                return Result<UserProfileResponseModel>.SystemError(ex.Message, null);
            }
        }

        /// <summary>
        /// Returns the raw image bytes, or null when the path is blank or the server answers with a
        /// non-success status, so callers treat null as no image. Unlike the upload there is no
        /// try/catch, so network and timeout exceptions reach the caller, and no loading scope is
        /// opened.
        /// </summary>
        public async Task<byte[]?> GetUserProfileImageBytes(string relativePath)
        {
            // Stops before any request for null, empty or whitespace-only paths; for example "  "
            // returns null without touching the network.
            if (string.IsNullOrWhiteSpace(relativePath))
                return null;

            var httpClient = _httpClientFactory.CreateClient("IHttpClientFactory");

            // The stored relative path is turned into a URL path with each segment escaped on its
            // own by BuildUserProfileImageEndpoint.
            var response = await httpClient.GetAsync(BuildUserProfileImageEndpoint(relativePath));
            // Any non-2xx status, such as 404 for a missing file, maps to null rather than to an
            // error the caller could inspect.
            if (!response.IsSuccessStatusCode)
                return null;

            // The whole body is buffered into one array; no size limit is applied here.
            return await response.Content.ReadAsByteArrayAsync();
        }

        private static string BuildUserProfileImageEndpoint(string relativePath)
        {
            // Escaping per segment matters: EscapeDataString on the whole path would also turn
            // every slash into %2F. A segment such as a#b becomes a%23b, so it is not read as a
            // URL fragment.
            var encodedPath = string.Join(
                "/",
                relativePath.Replace('\\', '/')
                    .TrimStart('/')
                    .Split('/', StringSplitOptions.RemoveEmptyEntries)
                    .Select(Uri.EscapeDataString));

            // A path made only of slashes, such as "//", leaves encodedPath empty, giving the base
            // endpoint followed by a lone slash.
            return $"{ApiEndpoints.UserProfileImage}/{encodedPath}";
        }

        /// <summary>
        /// Endpoints that take no input still get a body: a new empty object is passed as the
        /// payload. The result is one lookup model, not a list.
        /// </summary>
        public Task<Result<NrcLookupResponseModel>> GetNrcLookup()
            => PostAsync<NrcLookupResponseModel>(ApiEndpoints.GetNrcLookup, new object());

        /// <summary>
        /// The request model is posted as the body and the reply is a plain list, not a paged
        /// response.
        /// </summary>
        public Task<Result<List<NrcTownshipResponseModel>>> GetNrcTownships(NrcTownshipRequestModel reqModel)
            => PostAsync<List<NrcTownshipResponseModel>>(ApiEndpoints.GetNrcTownships, reqModel);


        #region Category

        /// <summary>
        /// The Category wrappers set the pattern most sections below repeat: a full list sent with
        /// an empty-object payload, a paged list driven by a list request model, create and update
        /// sharing one request model, and get-by-id and delete taking the bare int id as the whole
        /// body. Each wrapper returns the task from PostAsync unawaited, so the loading scope
        /// belongs to that single call.
        /// </summary>
        public Task<Result<List<CategoryResponseModel>>> CategoryList()
            => PostAsync<List<CategoryResponseModel>>(ApiEndpoints.GetAllCategories, new object());

        /// <summary>
        /// The type filter is posted as a bare string rather than inside a model.
        /// </summary>
        public Task<Result<List<CategoryResponseModel>>> GetCategoryDropdownByType(string type)
            => PostAsync<List<CategoryResponseModel>>(ApiEndpoints.GetCategoriesByType, type);

        /// <summary>
        /// Whatever paging or filter values CategoryListRequestModel holds go as the body; rows
        /// come back wrapped in a PagingResponse.
        /// </summary>
        public Task<Result<PagingResponse<CategoryResponseModel>>> CategoryListPaginated(CategoryListRequestModel reqModel)
            => PostAsync<PagingResponse<CategoryResponseModel>>(ApiEndpoints.GetCategoriesPaginated, reqModel);

        /// <summary>
        /// Create and update post the same CategoryRequestModel type to different endpoints; there
        /// is no separate id argument, so any id an update needs has to be inside the model.
        /// </summary>
        public Task<Result<CategoryResponseModel>> CategoryCreate(CategoryRequestModel reqModel)
            => PostAsync<CategoryResponseModel>(ApiEndpoints.CreateCategory, reqModel);

        /// <summary>
        /// Despite its name, reqModel here is just the int id, posted as the raw body.
        /// </summary>
        public Task<Result<CategoryResponseModel>> GetCategoryById(int reqModel)
            => PostAsync<CategoryResponseModel>(ApiEndpoints.GetCategoryById, reqModel);

        public Task<Result<CategoryResponseModel>> CategoryUpdate(CategoryRequestModel reqModel)
            => PostAsync<CategoryResponseModel>(ApiEndpoints.UpdateCategory, reqModel);

        /// <summary>
        /// Delete also posts only the id and replies with a CategoryResponseModel rather than a
        /// bool.
        /// </summary>
        public Task<Result<CategoryResponseModel>> CategoryDelete(int reqModel)
            => PostAsync<CategoryResponseModel>(ApiEndpoints.DeleteCategory, reqModel);

        #endregion


        #region Position

        /// <summary>
        /// Same shape as Category: full list, paged list, create, get by id, update and delete,
        /// each a single POST through PostAsync with int ids as bare bodies.
        /// </summary>
        public Task<Result<List<PositionResponseModel>>> PositionList()
            => PostAsync<List<PositionResponseModel>>(ApiEndpoints.GetAllPositions, new object());

        public Task<Result<PagingResponse<PositionResponseModel>>> PositionListPaginated(PositionListRequestModel reqModel)
            => PostAsync<PagingResponse<PositionResponseModel>>(ApiEndpoints.GetPositionsPaginated, reqModel);

        public Task<Result<PositionResponseModel>> PositionCreate(PositionRequestModel reqModel)
            => PostAsync<PositionResponseModel>(ApiEndpoints.CreatePosition, reqModel);

        public Task<Result<PositionResponseModel>> GetPositionById(int reqModel)
            => PostAsync<PositionResponseModel>(ApiEndpoints.GetPositionById, reqModel);

        public Task<Result<PositionResponseModel>> PositionUpdate(PositionRequestModel reqModel)
            => PostAsync<PositionResponseModel>(ApiEndpoints.UpdatePosition, reqModel);

        public Task<Result<PositionResponseModel>> PositionDelete(int reqModel)
            => PostAsync<PositionResponseModel>(ApiEndpoints.DeletePosition, reqModel);

        #endregion


        #region ExchangeRate

        /// <summary>
        /// Exchange rates follow the same list, paged list and CRUD pattern, with the int id as the
        /// body for get and delete.
        /// </summary>
        public Task<Result<List<ExchangeRateResponseModel>>> ExchangeRateList()
            => PostAsync<List<ExchangeRateResponseModel>>(ApiEndpoints.GetAllExchangeRates, new object());

        public Task<Result<PagingResponse<ExchangeRateResponseModel>>> ExchangeRateListPaginated(ExchangeRateListRequestModel reqModel)
            => PostAsync<PagingResponse<ExchangeRateResponseModel>>(ApiEndpoints.GetExchangeRatesPaginated, reqModel);

        public Task<Result<ExchangeRateResponseModel>> ExchangeRateCreate(ExchangeRateRequestModel reqModel)
            => PostAsync<ExchangeRateResponseModel>(ApiEndpoints.CreateExchangeRate, reqModel);

        public Task<Result<ExchangeRateResponseModel>> GetExchangeRateById(int reqModel)
            => PostAsync<ExchangeRateResponseModel>(ApiEndpoints.GetExchangeRateById, reqModel);

        public Task<Result<ExchangeRateResponseModel>> ExchangeRateUpdate(ExchangeRateRequestModel reqModel)
            => PostAsync<ExchangeRateResponseModel>(ApiEndpoints.UpdateExchangeRate, reqModel);

        public Task<Result<ExchangeRateResponseModel>> ExchangeRateDelete(int reqModel)
            => PostAsync<ExchangeRateResponseModel>(ApiEndpoints.DeleteExchangeRate, reqModel);

        #endregion


        #region RawMaterial

        /// <summary>
        /// Raw materials follow the same pattern; each call maps one-to-one to its endpoint
        /// constant.
        /// </summary>
        public Task<Result<List<RawMaterialResponseModel>>> RawMaterialList()
            => PostAsync<List<RawMaterialResponseModel>>(ApiEndpoints.GetAllRawMaterials, new object());

        public Task<Result<PagingResponse<RawMaterialResponseModel>>> RawMaterialListPaginated(RawMaterialListRequestModel reqModel)
            => PostAsync<PagingResponse<RawMaterialResponseModel>>(ApiEndpoints.GetRawMaterialsPaginated, reqModel);

        public Task<Result<RawMaterialResponseModel>> RawMaterialCreate(RawMaterialRequestModel reqModel)
            => PostAsync<RawMaterialResponseModel>(ApiEndpoints.CreateRawMaterial, reqModel);

        public Task<Result<RawMaterialResponseModel>> GetRawMaterialById(int reqModel)
            => PostAsync<RawMaterialResponseModel>(ApiEndpoints.GetRawMaterialById, reqModel);

        public Task<Result<RawMaterialResponseModel>> RawMaterialUpdate(RawMaterialRequestModel reqModel)
            => PostAsync<RawMaterialResponseModel>(ApiEndpoints.UpdateRawMaterial, reqModel);

        public Task<Result<RawMaterialResponseModel>> RawMaterialDelete(int reqModel)
            => PostAsync<RawMaterialResponseModel>(ApiEndpoints.DeleteRawMaterial, reqModel);

        #endregion


        #region TownshipList

        /// <summary>
        /// Township lists follow the same pattern; the method names repeat the entity name
        /// TownshipList before the List suffix.
        /// </summary>
        public Task<Result<List<TownshipListResponseModel>>> TownshipListList()
            => PostAsync<List<TownshipListResponseModel>>(ApiEndpoints.GetAllTownshipLists, new object());

        public Task<Result<PagingResponse<TownshipListResponseModel>>> TownshipListListPaginated(TownshipListListRequestModel reqModel)
            => PostAsync<PagingResponse<TownshipListResponseModel>>(ApiEndpoints.GetTownshipListsPaginated, reqModel);

        public Task<Result<TownshipListResponseModel>> TownshipListCreate(TownshipListRequestModel reqModel)
            => PostAsync<TownshipListResponseModel>(ApiEndpoints.CreateTownshipList, reqModel);

        public Task<Result<TownshipListResponseModel>> GetTownshipListById(int reqModel)
            => PostAsync<TownshipListResponseModel>(ApiEndpoints.GetTownshipListById, reqModel);

        public Task<Result<TownshipListResponseModel>> TownshipListUpdate(TownshipListRequestModel reqModel)
            => PostAsync<TownshipListResponseModel>(ApiEndpoints.UpdateTownshipList, reqModel);

        public Task<Result<TownshipListResponseModel>> TownshipListDelete(int reqModel)
            => PostAsync<TownshipListResponseModel>(ApiEndpoints.DeleteTownshipList, reqModel);

        #endregion


        #region PurifiedWater

        /// <summary>
        /// Besides the usual list, paging and CRUD calls, this section has a lookup that returns
        /// ProductLookupResponseModel items instead of full product models.
        /// </summary>
        public Task<Result<List<PurifiedWaterProductResponseModel>>> PurifiedWaterProductList()
            => PostAsync<List<PurifiedWaterProductResponseModel>>(ApiEndpoints.GetAllPurifiedWaterProducts, new object());

        public Task<Result<PagingResponse<PurifiedWaterProductResponseModel>>> PurifiedWaterProductListPaginated(PurifiedWaterProductListRequestModel reqModel)
            => PostAsync<PagingResponse<PurifiedWaterProductResponseModel>>(ApiEndpoints.GetPurifiedWaterProductsPaginated, reqModel);

        public Task<Result<PurifiedWaterProductResponseModel>> PurifiedWaterProductCreate(PurifiedWaterProductRequestModel reqModel)
            => PostAsync<PurifiedWaterProductResponseModel>(ApiEndpoints.CreatePurifiedWaterProduct, reqModel);

        public Task<Result<PurifiedWaterProductResponseModel>> GetPurifiedWaterProductById(int reqModel)
            => PostAsync<PurifiedWaterProductResponseModel>(ApiEndpoints.GetPurifiedWaterProductById, reqModel);

        public Task<Result<PurifiedWaterProductResponseModel>> PurifiedWaterProductUpdate(PurifiedWaterProductRequestModel reqModel)
            => PostAsync<PurifiedWaterProductResponseModel>(ApiEndpoints.UpdatePurifiedWaterProduct, reqModel);

        public Task<Result<PurifiedWaterProductResponseModel>> PurifiedWaterProductDelete(int reqModel)
            => PostAsync<PurifiedWaterProductResponseModel>(ApiEndpoints.DeletePurifiedWaterProduct, reqModel);

        /// <summary>
        /// No input, so the empty-object payload is sent; the lighter lookup rows suit dropdowns
        /// better than the full product list.
        /// </summary>
        public Task<Result<List<ProductLookupResponseModel>>> GetPurifiedWaterProductLookup()
            => PostAsync<List<ProductLookupResponseModel>>(ApiEndpoints.GetPurifiedWaterProductLookup, new object());

        #endregion


        #region ProductUnit

        public Task<Result<List<ProductUnitResponseModel>>> ProductUnitList()
            => PostAsync<List<ProductUnitResponseModel>>(ApiEndpoints.GetAllProductUnits, new object());

        public Task<Result<PagingResponse<ProductUnitResponseModel>>> ProductUnitListPaginated(ProductUnitListRequestModel reqModel)
            => PostAsync<PagingResponse<ProductUnitResponseModel>>(ApiEndpoints.GetProductUnitsPaginated, reqModel);

        public Task<Result<ProductUnitResponseModel>> ProductUnitCreate(ProductUnitRequestModel reqModel)
            => PostAsync<ProductUnitResponseModel>(ApiEndpoints.CreateProductUnit, reqModel);

        public Task<Result<ProductUnitResponseModel>> GetProductUnitById(int reqModel)
            => PostAsync<ProductUnitResponseModel>(ApiEndpoints.GetProductUnitById, reqModel);

        public Task<Result<ProductUnitResponseModel>> ProductUnitUpdate(ProductUnitRequestModel reqModel)
            => PostAsync<ProductUnitResponseModel>(ApiEndpoints.UpdateProductUnit, reqModel);

        public Task<Result<ProductUnitResponseModel>> ProductUnitDelete(int reqModel)
            => PostAsync<ProductUnitResponseModel>(ApiEndpoints.DeleteProductUnit, reqModel);

        /// <summary>
        /// Lookup and by-type calls both return UnitLookupResponseModel lists rather than full
        /// ProductUnitResponseModel rows.
        /// </summary>
        public Task<Result<List<UnitLookupResponseModel>>> GetProductUnitLookup()
            => PostAsync<List<UnitLookupResponseModel>>(ApiEndpoints.GetProductUnitLookup, new object());

        /// <summary>
        /// The unit type is posted as a bare string, as with the category dropdown.
        /// </summary>
        public Task<Result<List<UnitLookupResponseModel>>> GetProductUnitDropdownByType(string type)
            => PostAsync<List<UnitLookupResponseModel>>(ApiEndpoints.GetProductUnitsByType, type);

        #endregion


        #region PricingTerm

        /// <summary>
        /// Pricing terms follow the same list, paged list and CRUD pattern.
        /// </summary>
        public Task<Result<List<PricingTermResponseModel>>> PricingTermList()
            => PostAsync<List<PricingTermResponseModel>>(ApiEndpoints.GetAllPricingTerms, new object());

        public Task<Result<PagingResponse<PricingTermResponseModel>>> PricingTermListPaginated(PricingTermListRequestModel reqModel)
            => PostAsync<PagingResponse<PricingTermResponseModel>>(ApiEndpoints.GetPricingTermsPaginated, reqModel);

        public Task<Result<PricingTermResponseModel>> PricingTermCreate(PricingTermRequestModel reqModel)
            => PostAsync<PricingTermResponseModel>(ApiEndpoints.CreatePricingTerm, reqModel);

        public Task<Result<PricingTermResponseModel>> GetPricingTermById(int reqModel)
            => PostAsync<PricingTermResponseModel>(ApiEndpoints.GetPricingTermById, reqModel);

        public Task<Result<PricingTermResponseModel>> PricingTermUpdate(PricingTermRequestModel reqModel)
            => PostAsync<PricingTermResponseModel>(ApiEndpoints.UpdatePricingTerm, reqModel);

        public Task<Result<PricingTermResponseModel>> PricingTermDelete(int reqModel)
            => PostAsync<PricingTermResponseModel>(ApiEndpoints.DeletePricingTerm, reqModel);

        #endregion


        #region AttendanceBonusSetting

        /// <summary>
        /// No paged list in this section; only the full list plus create, get, update and delete.
        /// </summary>
        public Task<Result<List<AttendanceBonusSettingResponseModel>>> AttendanceBonusSettingList()
            => PostAsync<List<AttendanceBonusSettingResponseModel>>(ApiEndpoints.GetAllAttendanceBonusSettings, new object());

        public Task<Result<AttendanceBonusSettingResponseModel>> AttendanceBonusSettingCreate(AttendanceBonusSettingRequestModel reqModel)
            => PostAsync<AttendanceBonusSettingResponseModel>(ApiEndpoints.CreateAttendanceBonusSetting, reqModel);

        public Task<Result<AttendanceBonusSettingResponseModel>> GetAttendanceBonusSettingById(int reqModel)
            => PostAsync<AttendanceBonusSettingResponseModel>(ApiEndpoints.GetAttendanceBonusSettingById, reqModel);

        public Task<Result<AttendanceBonusSettingResponseModel>> AttendanceBonusSettingUpdate(AttendanceBonusSettingRequestModel reqModel)
            => PostAsync<AttendanceBonusSettingResponseModel>(ApiEndpoints.UpdateAttendanceBonusSetting, reqModel);

        public Task<Result<AttendanceBonusSettingResponseModel>> AttendanceBonusSettingDelete(int reqModel)
            => PostAsync<AttendanceBonusSettingResponseModel>(ApiEndpoints.DeleteAttendanceBonusSetting, reqModel);

        #endregion

        #region Staff

        /// <summary>
        /// Staff has a lookup returning StaffLookupResponseModel items in addition to the full
        /// StaffResponseModel list and the paged list.
        /// </summary>
        public Task<Result<List<StaffLookupResponseModel>>> GetStaffLookup()
            => PostAsync<List<StaffLookupResponseModel>>(ApiEndpoints.GetStaffLookup, new object());

        public Task<Result<List<StaffResponseModel>>> StaffList()
            => PostAsync<List<StaffResponseModel>>(ApiEndpoints.GetAllStaff, new object());

        public Task<Result<PagingResponse<StaffResponseModel>>> StaffListPaginated(StaffListRequestModel reqModel)
            => PostAsync<PagingResponse<StaffResponseModel>>(ApiEndpoints.GetStaffPaginated, reqModel);

        public Task<Result<StaffResponseModel>> StaffCreate(StaffRequestModel reqModel)
            => PostAsync<StaffResponseModel>(ApiEndpoints.CreateStaff, reqModel);

        public Task<Result<StaffResponseModel>> GetStaffById(int reqModel)
            => PostAsync<StaffResponseModel>(ApiEndpoints.GetStaffById, reqModel);

        public Task<Result<StaffResponseModel>> StaffUpdate(StaffRequestModel reqModel)
            => PostAsync<StaffResponseModel>(ApiEndpoints.UpdateStaff, reqModel);

        public Task<Result<StaffResponseModel>> StaffDelete(int reqModel)
            => PostAsync<StaffResponseModel>(ApiEndpoints.DeleteStaff, reqModel);

        #endregion

        #region StaffJobHistory

        /// <summary>
        /// Job history has, besides update, a separate correct endpoint that takes the same request
        /// model.
        /// </summary>
        public Task<Result<List<StaffJobHistoryResponseModel>>> StaffJobHistoryList()
            => PostAsync<List<StaffJobHistoryResponseModel>>(ApiEndpoints.GetAllStaffJobHistories, new object());

        public Task<Result<PagingResponse<StaffJobHistoryResponseModel>>> StaffJobHistoryListPaginated(StaffJobHistoryListRequestModel reqModel)
            => PostAsync<PagingResponse<StaffJobHistoryResponseModel>>(ApiEndpoints.GetStaffJobHistoriesPaginated, reqModel);

        public Task<Result<StaffJobHistoryResponseModel>> StaffJobHistoryCreate(StaffJobHistoryRequestModel reqModel)
            => PostAsync<StaffJobHistoryResponseModel>(ApiEndpoints.CreateStaffJobHistory, reqModel);

        public Task<Result<StaffJobHistoryResponseModel>> GetStaffJobHistoryById(int reqModel)
            => PostAsync<StaffJobHistoryResponseModel>(ApiEndpoints.GetStaffJobHistoryById, reqModel);

        public Task<Result<StaffJobHistoryResponseModel>> StaffJobHistoryUpdate(StaffJobHistoryRequestModel reqModel)
            => PostAsync<StaffJobHistoryResponseModel>(ApiEndpoints.UpdateStaffJobHistory, reqModel);

        /// <summary>
        /// Same model and return type as StaffJobHistoryUpdate; only the endpoint differs, so which
        /// change is applied is decided on the server.
        /// </summary>
        public Task<Result<StaffJobHistoryResponseModel>> StaffJobHistoryCorrect(StaffJobHistoryRequestModel reqModel)
            => PostAsync<StaffJobHistoryResponseModel>(ApiEndpoints.CorrectStaffJobHistory, reqModel);

        public Task<Result<StaffJobHistoryResponseModel>> StaffJobHistoryDelete(int reqModel)
            => PostAsync<StaffJobHistoryResponseModel>(ApiEndpoints.DeleteStaffJobHistory, reqModel);

        /// <summary>
        /// Posts a summary request model and returns a plain list of per-staff summaries rather
        /// than a paged response.
        /// </summary>
        public Task<Result<List<StaffJobHistoryStaffSummaryResponseModel>>> StaffJobHistoryGetStaffSummaries(
            StaffJobHistoryStaffSummaryListRequestModel reqModel)
            => PostAsync<List<StaffJobHistoryStaffSummaryResponseModel>>(
                ApiEndpoints.GetStaffJobHistoryStaffSummaries,
                reqModel);

        #endregion

        #region StaffSalaryAdvance

        /// <summary>
        /// The full list returns StaffSalaryAdvanceResponseModel rows, while the paged list returns
        /// StaffSalaryAdvanceSummaryResponseModel rows, so the two lists are not interchangeable in
        /// the UI.
        /// </summary>
        public Task<Result<List<StaffSalaryAdvanceResponseModel>>> StaffSalaryAdvanceList()
            => PostAsync<List<StaffSalaryAdvanceResponseModel>>(ApiEndpoints.GetAllStaffSalaryAdvances, new object());

        public Task<Result<PagingResponse<StaffSalaryAdvanceSummaryResponseModel>>> StaffSalaryAdvanceListPaginated(
            StaffSalaryAdvanceListRequestModel reqModel)
            => PostAsync<PagingResponse<StaffSalaryAdvanceSummaryResponseModel>>(
                ApiEndpoints.GetStaffSalaryAdvancesPaginated,
                reqModel);

        public Task<Result<StaffSalaryAdvanceResponseModel>> StaffSalaryAdvanceCreate(StaffSalaryAdvanceRequestModel reqModel)
            => PostAsync<StaffSalaryAdvanceResponseModel>(ApiEndpoints.CreateStaffSalaryAdvance, reqModel);

        public Task<Result<StaffSalaryAdvanceResponseModel>> GetStaffSalaryAdvanceById(int reqModel)
            => PostAsync<StaffSalaryAdvanceResponseModel>(ApiEndpoints.GetStaffSalaryAdvanceById, reqModel);

        /// <summary>
        /// Takes a staff id, not an advance id, and returns a list, unlike
        /// GetStaffSalaryAdvanceById which returns one record.
        /// </summary>
        public Task<Result<List<StaffSalaryAdvanceResponseModel>>> GetStaffSalaryAdvanceByStaffId(int reqModel)
            => PostAsync<List<StaffSalaryAdvanceResponseModel>>(
                ApiEndpoints.GetStaffSalaryAdvanceByStaffId,
                reqModel);

        public Task<Result<StaffSalaryAdvanceResponseModel>> StaffSalaryAdvanceUpdate(StaffSalaryAdvanceRequestModel reqModel)
            => PostAsync<StaffSalaryAdvanceResponseModel>(ApiEndpoints.UpdateStaffSalaryAdvance, reqModel);

        /// <summary>
        /// Repayment changes use their own request model and endpoint, separate from the general
        /// update, but reply with the same advance model.
        /// </summary>
        public Task<Result<StaffSalaryAdvanceResponseModel>> StaffSalaryAdvanceUpdateRepayment(
            StaffSalaryAdvanceRepaymentUpdateRequestModel reqModel)
            => PostAsync<StaffSalaryAdvanceResponseModel>(
                ApiEndpoints.UpdateStaffSalaryAdvanceRepayment,
                reqModel);

        public Task<Result<StaffSalaryAdvanceResponseModel>> StaffSalaryAdvanceDelete(int reqModel)
            => PostAsync<StaffSalaryAdvanceResponseModel>(ApiEndpoints.DeleteStaffSalaryAdvance, reqModel);

        #endregion

        #region StaffAttendance

        /// <summary>
        /// The weekly grid comes back paged, while the monthly payroll below is a plain list.
        /// </summary>
        public Task<Result<PagingResponse<StaffAttendanceGridRowResponseModel>>> GetStaffAttendanceWeeklyGrid(StaffAttendanceGridRequestModel reqModel)
            => PostAsync<PagingResponse<StaffAttendanceGridRowResponseModel>>(ApiEndpoints.GetStaffAttendanceWeeklyGrid, reqModel);

        public Task<Result<List<StaffAttendanceMonthlyPayrollRowResponseModel>>> GetStaffAttendanceMonthlyPayroll(StaffAttendanceMonthlyPayrollRequestModel reqModel)
            => PostAsync<List<StaffAttendanceMonthlyPayrollRowResponseModel>>(ApiEndpoints.GetStaffAttendanceMonthlyPayroll, reqModel);

        /// <summary>
        /// A whole batch of attendance marks goes in one request, and the reply is a single batch
        /// response model.
        /// </summary>
        public Task<Result<StaffAttendanceMarkBatchResponseModel>> MarkStaffAttendanceBatch(StaffAttendanceMarkBatchRequestModel reqModel)
            => PostAsync<StaffAttendanceMarkBatchResponseModel>(ApiEndpoints.MarkStaffAttendance, reqModel);

        public Task<Result<StaffAttendanceDetailResponseModel>> GetStaffAttendanceDetail(StaffAttendanceDetailRequestModel reqModel)
            => PostAsync<StaffAttendanceDetailResponseModel>(ApiEndpoints.GetStaffAttendanceDetail, reqModel);

        #endregion

        #region StaffBenefitDeduction

        /// <summary>
        /// Create and update return a single deduction line; delete below takes a request model
        /// instead of a bare id, unlike most sections.
        /// </summary>
        public Task<Result<StaffBenefitDeductionLineResponseModel>> StaffBenefitDeductionCreate(
            StaffBenefitDeductionRequestModel reqModel)
            => PostAsync<StaffBenefitDeductionLineResponseModel>(ApiEndpoints.CreateStaffBenefitDeduction, reqModel);

        public Task<Result<StaffBenefitDeductionLineResponseModel>> StaffBenefitDeductionUpdate(
            StaffBenefitDeductionRequestModel reqModel)
            => PostAsync<StaffBenefitDeductionLineResponseModel>(ApiEndpoints.UpdateStaffBenefitDeduction, reqModel);

        /// <summary>
        /// The delete request is a model rather than an int, and the reply is the line model, not a
        /// bool.
        /// </summary>
        public Task<Result<StaffBenefitDeductionLineResponseModel>> StaffBenefitDeductionDelete(
            StaffBenefitDeductionDeleteRequestModel reqModel)
            => PostAsync<StaffBenefitDeductionLineResponseModel>(ApiEndpoints.DeleteStaffBenefitDeduction, reqModel);

        public Task<Result<List<StaffBenefitDeductionLineResponseModel>>> StaffBenefitDeductionGetLines(
            StaffBenefitDeductionLineListRequestModel reqModel)
            => PostAsync<List<StaffBenefitDeductionLineResponseModel>>(
                ApiEndpoints.GetStaffBenefitDeductionLines,
                reqModel);

        public Task<Result<List<StaffBenefitDeductionStaffSummaryResponseModel>>> StaffBenefitDeductionGetStaffSummaries(
            StaffBenefitDeductionStaffSummaryListRequestModel reqModel)
            => PostAsync<List<StaffBenefitDeductionStaffSummaryResponseModel>>(
                ApiEndpoints.GetStaffBenefitDeductionStaffSummaries,
                reqModel);

        public Task<Result<StaffBenefitDeductionTotalsResponseModel>> StaffBenefitDeductionGetTotals(
            StaffBenefitDeductionTotalsRequestModel reqModel)
            => PostAsync<StaffBenefitDeductionTotalsResponseModel>(
                ApiEndpoints.GetStaffBenefitDeductionTotals,
                reqModel);

        /// <summary>
        /// Settling a staff member's deductions returns only a bool.
        /// </summary>
        public Task<Result<bool>> StaffBenefitDeductionSettleStaff(StaffBenefitDeductionSettleRequestModel reqModel)
            => PostAsync<bool>(ApiEndpoints.SettleStaffBenefitDeduction, reqModel);

        #endregion

        #region RmStockBalance

        /// <summary>
        /// Stock balances have a full list and a paged list but no create or update wrappers here.
        /// </summary>
        public Task<Result<List<RmStockBalanceResponseModel>>> RmStockBalanceList()
            => PostAsync<List<RmStockBalanceResponseModel>>(ApiEndpoints.GetAllRmStockBalances, new object());

        public Task<Result<PagingResponse<RmStockBalanceResponseModel>>> RmStockBalanceListPaginated(RmStockBalanceListRequestModel reqModel)
            => PostAsync<PagingResponse<RmStockBalanceResponseModel>>(ApiEndpoints.GetRmStockBalancesPaginated, reqModel);

        /// <summary>
        /// Manual damage posts to its own record endpoint and returns RmManualDamageResponseModel
        /// rather than a balance.
        /// </summary>
        public Task<Result<RmManualDamageResponseModel>> RmManualDamageCreate(RmManualDamageRequestModel reqModel)
            => PostAsync<RmManualDamageResponseModel>(ApiEndpoints.RecordRmManualDamage, reqModel);

        /// <summary>
        /// The ledger request model is posted and a plain list of ledger rows comes back.
        /// </summary>
        public Task<Result<List<RmStockLedgerResponseModel>>> RmStockLedgerList(RmStockLedgerRequestModel reqModel)
            => PostAsync<List<RmStockLedgerResponseModel>>(ApiEndpoints.GetRmStockLedger, reqModel);

        /// <summary>
        /// Rebuild takes no input, so an empty object is posted; the server's reply is an int.
        /// </summary>
        public Task<Result<int>> RmStockBalanceRebuild()
            => PostAsync<int>(ApiEndpoints.RebuildRmStockBalances, new object());
        

        #endregion

        #region ProductStockBalance

        /// <summary>
        /// Product balances mirror the raw material section: full list, paged list and manual
        /// damage recording.
        /// </summary>
        public Task<Result<List<ProductStockBalanceResponseModel>>> ProductStockBalanceList()
            => PostAsync<List<ProductStockBalanceResponseModel>>(ApiEndpoints.GetAllProductStockBalances, new object());

        public Task<Result<PagingResponse<ProductStockBalanceResponseModel>>> ProductStockBalanceListPaginated(
            ProductStockBalanceListRequestModel reqModel)
            => PostAsync<PagingResponse<ProductStockBalanceResponseModel>>(
                ApiEndpoints.GetProductStockBalancesPaginated,
                reqModel);

        public Task<Result<ProductManualDamageResponseModel>> ProductManualDamageCreate(
            ProductManualDamageRequestModel reqModel)
            => PostAsync<ProductManualDamageResponseModel>(
                ApiEndpoints.RecordProductManualDamage,
                reqModel);

        #endregion


        #region Supplier

        /// <summary>
        /// Unlike the other full lists, SupplierList takes a request model as its body instead of
        /// an empty object.
        /// </summary>
        public Task<Result<List<SupplierResponseModel>>> SupplierList(SupplierGetAllRequestModel reqModel)
            => PostAsync<List<SupplierResponseModel>>(ApiEndpoints.GetAllSuppliers, reqModel);

        public Task<Result<PagingResponse<SupplierResponseModel>>> SupplierListPaginated(SupplierListRequestModel reqModel)
            => PostAsync<PagingResponse<SupplierResponseModel>>(ApiEndpoints.GetSuppliersPaginated, reqModel);

        public Task<Result<SupplierResponseModel>> SupplierCreate(SupplierRequestModel reqModel)
            => PostAsync<SupplierResponseModel>(ApiEndpoints.CreateSupplier, reqModel);

        /// <summary>
        /// From here on id parameters are named id, but they still go as the bare body, as in the
        /// earlier sections.
        /// </summary>
        public Task<Result<SupplierResponseModel>> GetSupplierById(int id)
            => PostAsync<SupplierResponseModel>(ApiEndpoints.GetSupplierById, id);

        public Task<Result<SupplierResponseModel>> SupplierUpdate(SupplierRequestModel reqModel)
            => PostAsync<SupplierResponseModel>(ApiEndpoints.UpdateSupplier, reqModel);

        public Task<Result<SupplierResponseModel>> SupplierDelete(int id)
            => PostAsync<SupplierResponseModel>(ApiEndpoints.DeleteSupplier, id);

        #endregion


        #region AgentSetup

        /// <summary>
        /// Agent setups follow the same list, paged list and CRUD pattern.
        /// </summary>
        public Task<Result<List<AgentSetupResponseModel>>> AgentSetupList()
            => PostAsync<List<AgentSetupResponseModel>>(ApiEndpoints.GetAllAgentSetups, new object());

        public Task<Result<PagingResponse<AgentSetupResponseModel>>> AgentSetupListPaginated(AgentSetupListRequestModel reqModel)
            => PostAsync<PagingResponse<AgentSetupResponseModel>>(ApiEndpoints.GetAgentSetupsPaginated, reqModel);

        public Task<Result<AgentSetupResponseModel>> AgentSetupCreate(AgentSetupRequestModel reqModel)
            => PostAsync<AgentSetupResponseModel>(ApiEndpoints.CreateAgentSetup, reqModel);

        public Task<Result<AgentSetupResponseModel>> GetAgentSetupById(int id)
            => PostAsync<AgentSetupResponseModel>(ApiEndpoints.GetAgentSetupById, id);

        public Task<Result<AgentSetupResponseModel>> AgentSetupUpdate(AgentSetupRequestModel reqModel)
            => PostAsync<AgentSetupResponseModel>(ApiEndpoints.UpdateAgentSetup, reqModel);

        public Task<Result<AgentSetupResponseModel>> AgentSetupDelete(int id)
            => PostAsync<AgentSetupResponseModel>(ApiEndpoints.DeleteAgentSetup, id);

        #endregion


        #region RmPurchase

        /// <summary>
        /// Purchases have no unpaged list wrapper; listing goes only through the paged call.
        /// </summary>
        public Task<Result<PagingResponse<RmPurchaseResponseModel>>> RmPurchaseListPaginated(RmPurchaseListRequestModel reqModel)
            => PostAsync<PagingResponse<RmPurchaseResponseModel>>(ApiEndpoints.GetRmPurchasesPaginated, reqModel);

        public Task<Result<RmPurchaseResponseModel>> RmPurchaseCreate(RmPurchaseRequestModel reqModel)
            => PostAsync<RmPurchaseResponseModel>(ApiEndpoints.CreateRmPurchase, reqModel);

        public Task<Result<RmPurchaseResponseModel>> GetRmPurchaseById(int id)
            => PostAsync<RmPurchaseResponseModel>(ApiEndpoints.GetRmPurchaseById, id);

        public Task<Result<RmPurchaseResponseModel>> RmPurchaseUpdate(RmPurchaseRequestModel reqModel)
            => PostAsync<RmPurchaseResponseModel>(ApiEndpoints.UpdateRmPurchase, reqModel);

        public Task<Result<RmPurchaseResponseModel>> RmPurchaseDelete(int id)
            => PostAsync<RmPurchaseResponseModel>(ApiEndpoints.DeleteRmPurchase, id);

        /// <summary>
        /// The receipt summary is fetched by the purchase id as the bare body.
        /// </summary>
        public Task<Result<RmPurchaseReceiptSummaryResponseModel>> RmPurchaseReceiptGetSummary(int rmPurchaseId)
            => PostAsync<RmPurchaseReceiptSummaryResponseModel>(
                ApiEndpoints.GetRmPurchaseReceiptSummary,
                rmPurchaseId);

        /// <summary>
        /// Creating a receipt replies with the same summary type that RmPurchaseReceiptGetSummary
        /// returns.
        /// </summary>
        public Task<Result<RmPurchaseReceiptSummaryResponseModel>> RmPurchaseReceiptCreate(
            RmPurchaseReceiptRequestModel reqModel)
            => PostAsync<RmPurchaseReceiptSummaryResponseModel>(
                ApiEndpoints.CreateRmPurchaseReceipt,
                reqModel);

        #endregion


        #region SaleInvoice

        /// <summary>
        /// Sale invoices have only paged listing plus create, get, update and delete.
        /// </summary>
        public Task<Result<PagingResponse<SaleInvoiceResponseModel>>> SaleInvoiceListPaginated(SaleInvoiceListRequestModel reqModel)
            => PostAsync<PagingResponse<SaleInvoiceResponseModel>>(ApiEndpoints.GetSaleInvoicesPaginated, reqModel);

        public Task<Result<SaleInvoiceResponseModel>> SaleInvoiceCreate(SaleInvoiceRequestModel reqModel)
            => PostAsync<SaleInvoiceResponseModel>(ApiEndpoints.CreateSaleInvoice, reqModel);

        public Task<Result<SaleInvoiceResponseModel>> GetSaleInvoiceById(int id)
            => PostAsync<SaleInvoiceResponseModel>(ApiEndpoints.GetSaleInvoiceById, id);

        public Task<Result<SaleInvoiceResponseModel>> SaleInvoiceUpdate(SaleInvoiceRequestModel reqModel)
            => PostAsync<SaleInvoiceResponseModel>(ApiEndpoints.UpdateSaleInvoice, reqModel);

        public Task<Result<SaleInvoiceResponseModel>> SaleInvoiceDelete(int id)
            => PostAsync<SaleInvoiceResponseModel>(ApiEndpoints.DeleteSaleInvoice, id);

        #endregion


        #region ExpenseRecord

        /// <summary>
        /// Expense records follow the same paged-only pattern as sale invoices.
        /// </summary>
        public Task<Result<PagingResponse<ExpenseRecordResponseModel>>> ExpenseRecordListPaginated(ExpenseRecordListRequestModel reqModel)
            => PostAsync<PagingResponse<ExpenseRecordResponseModel>>(ApiEndpoints.GetExpenseRecordsPaginated, reqModel);

        public Task<Result<ExpenseRecordResponseModel>> ExpenseRecordCreate(ExpenseRecordRequestModel reqModel)
            => PostAsync<ExpenseRecordResponseModel>(ApiEndpoints.CreateExpenseRecord, reqModel);

        public Task<Result<ExpenseRecordResponseModel>> GetExpenseRecordById(int id)
            => PostAsync<ExpenseRecordResponseModel>(ApiEndpoints.GetExpenseRecordById, id);

        public Task<Result<ExpenseRecordResponseModel>> ExpenseRecordUpdate(ExpenseRecordRequestModel reqModel)
            => PostAsync<ExpenseRecordResponseModel>(ApiEndpoints.UpdateExpenseRecord, reqModel);

        public Task<Result<ExpenseRecordResponseModel>> ExpenseRecordDelete(int id)
            => PostAsync<ExpenseRecordResponseModel>(ApiEndpoints.DeleteExpenseRecord, id);

        #endregion


        #region RawMaterialIssue

        /// <summary>
        /// searchTerm defaults to null and is posted as the body itself, so with no argument the
        /// payload is null; how that is sent depends on HttpClientService.
        /// </summary>
        public Task<Result<List<RawMaterialIssueResponseModel>>> RawMaterialIssueList(string? searchTerm = null)
            => PostAsync<List<RawMaterialIssueResponseModel>>(ApiEndpoints.GetAllRawMaterialIssues, searchTerm);

        public Task<Result<PagingResponse<RawMaterialIssueResponseModel>>> RawMaterialIssueListPaginated(RawMaterialIssueListRequestModel reqModel)
            => PostAsync<PagingResponse<RawMaterialIssueResponseModel>>(ApiEndpoints.GetRawMaterialIssuesPaginated, reqModel);

        public Task<Result<RawMaterialIssueResponseModel>> RawMaterialIssueCreate(RawMaterialIssueRequestModel reqModel)
            => PostAsync<RawMaterialIssueResponseModel>(ApiEndpoints.CreateRawMaterialIssue, reqModel);

        public Task<Result<RawMaterialIssueResponseModel>> GetRawMaterialIssueById(int id)
            => PostAsync<RawMaterialIssueResponseModel>(ApiEndpoints.GetRawMaterialIssueById, id);

        public Task<Result<RawMaterialIssueResponseModel>> RawMaterialIssueUpdate(RawMaterialIssueRequestModel reqModel)
            => PostAsync<RawMaterialIssueResponseModel>(ApiEndpoints.UpdateRawMaterialIssue, reqModel);

        /// <summary>
        /// Delete here returns Result&lt;bool&gt; rather than the deleted model.
        /// </summary>
        public Task<Result<bool>> RawMaterialIssueDelete(int id)
            => PostAsync<bool>(ApiEndpoints.DeleteRawMaterialIssue, id);

        /// <summary>
        /// The raw material id is the body and the reply is a decimal stock quantity.
        /// </summary>
        public Task<Result<decimal>> GetRawMaterialIssueCurrentStock(int rawMaterialId)
            => PostAsync<decimal>(ApiEndpoints.GetRawMaterialIssueCurrentStock, rawMaterialId);

        #endregion

        #region FinishedGoodsProduction

        /// <summary>
        /// String is the same type as string; the optional search term is again posted as the whole
        /// body.
        /// </summary>
        public Task<Result<List<FinishedGoodsProductionResponseModel>>> FinishedGoodsProductionList(String? searchTerm = null)
            => PostAsync<List<FinishedGoodsProductionResponseModel>>(ApiEndpoints.GetAllFinishedGoodsProductions, searchTerm);
        public Task<Result<PagingResponse<FinishedGoodsProductionResponseModel>>> FinishedGoodsProductionListPaginated(FinishedGoodsProductionListRequestModel reqModel)
            => PostAsync<PagingResponse<FinishedGoodsProductionResponseModel>>(ApiEndpoints.GetFinishedGoodsProductionsPaginated, reqModel);
        public Task<Result<FinishedGoodsProductionResponseModel>> FinishedGoodsProductionCreate(FinishedGoodsProductionRequestModel reqModel)
            => PostAsync<FinishedGoodsProductionResponseModel>(ApiEndpoints.CreateFinishedGoodsProduction, reqModel);

        public Task<Result<FinishedGoodsProductionResponseModel>> FinishedGoodsProductionUpdate(FinishedGoodsProductionRequestModel reqModel)
            => PostAsync<FinishedGoodsProductionResponseModel>(ApiEndpoints.UpdateFinishedGoodsProduction, reqModel);
        public Task<Result<FinishedGoodsProductionResponseModel>> GetFinishedGoodsProductionById(int id)
            => PostAsync<FinishedGoodsProductionResponseModel>(ApiEndpoints.GetFinishedGoodsProductionById, id);

        /// <summary>
        /// Consumptions are fetched by the production id, returning a plain list.
        /// </summary>
        public Task<Result<List<ProductionRmConsumptionResponseModel>>> GetFinishedGoodsProductionConsumptions(int productionId)
            => PostAsync<List<ProductionRmConsumptionResponseModel>>(ApiEndpoints.GetFinishedGoodsProductionConsumptions, productionId);

        /// <summary>
        /// A null productId is sent as 0, so the endpoint always receives an int body; for example
        /// null posts 0 and 7 posts 7.
        /// </summary>
        public Task<Result<List<RawMaterialIssueResponseModel>>> GetAvailableFinishedGoodsProductionRawMaterialIssues(int? productId)
            => PostAsync<List<RawMaterialIssueResponseModel>>(ApiEndpoints.GetAvailableFinishedGoodsProductionRawMaterialIssues, productId ?? 0);

        #endregion


        #region RmAdjustment

        /// <summary>
        /// Adjustments take an optional search term for the full list, and delete returns a bool.
        /// </summary>
        public Task<Result<List<RmAdjustmentResponseModel>>> RmAdjustmentList(String? searchTerm = null)
            => PostAsync<List<RmAdjustmentResponseModel>>(ApiEndpoints.GetAllRmAdjustments, searchTerm);
        public Task<Result<PagingResponse<RmAdjustmentResponseModel>>> RmAdjustmentListPaginated(RmAdjustmentListRequestModel reqModel)
            => PostAsync<PagingResponse<RmAdjustmentResponseModel>>(ApiEndpoints.GetRmAdjustmentsPaginated, reqModel);
        public Task<Result<RmAdjustmentResponseModel>> RmAdjustmentCreate(RmAdjustmentRequestModel reqModel)
            => PostAsync<RmAdjustmentResponseModel>(ApiEndpoints.CreateRmAdjustment, reqModel);
        public Task<Result<RmAdjustmentResponseModel>> GetRmAdjustmentById(int id)
            => PostAsync<RmAdjustmentResponseModel>(ApiEndpoints.GetRmAdjustmentById, id);
        public Task<Result<RmAdjustmentResponseModel>> RmAdjustmentUpdate(RmAdjustmentRequestModel reqModel)
            => PostAsync<RmAdjustmentResponseModel>(ApiEndpoints.UpdateRmAdjustment, reqModel);
        public Task<Result<bool>> RmAdjustmentDelete(int id)
            => PostAsync<bool>(ApiEndpoints.DeleteRmAdjustment, id);
        /// <summary>
        /// Takes no input; returns purchase receipt lookup rows for choosing which receipt an
        /// adjustment refers to.
        /// </summary>
        public Task<Result<List<RmPurchaseReceiptLookupResponseModel>>> GetRmAdjustmentPurchaseReceiptLookup()
            => PostAsync<List<RmPurchaseReceiptLookupResponseModel>>(ApiEndpoints.GetRmAdjustmentPurchaseReceiptLookup, new object());
        /// <summary>
        /// Creating a replacement replies with the adjustment model, while the call below lists
        /// replacements by the adjustment id.
        /// </summary>
        public Task<Result<RmAdjustmentResponseModel>> RmAdjustmentReplacementCreate(RmAdjustmentReplacementRequestModel reqModel)
            => PostAsync<RmAdjustmentResponseModel>(ApiEndpoints.CreateRmAdjustmentReplacement, reqModel);
        public Task<Result<List<RmAdjustmentReplacementResponseModel>>> GetRmAdjustmentReplacements(int rmAdjustmentId)
            => PostAsync<List<RmAdjustmentReplacementResponseModel>>(ApiEndpoints.GetRmAdjustmentReplacements, rmAdjustmentId);

        #endregion


        #region SalaryPayout

        /// <summary>
        /// Payout listing is paged; the rows are SalaryPayoutListRowResponseModel, not the detail
        /// model.
        /// </summary>
        public Task<Result<PagingResponse<SalaryPayoutListRowResponseModel>>> SalaryPayoutListPaginated(
            SalaryPayoutListRequestModel reqModel)
            => PostAsync<PagingResponse<SalaryPayoutListRowResponseModel>>(
                ApiEndpoints.GetSalaryPayoutListPaginated,
                reqModel);

        /// <summary>
        /// Detail, calculate and pay-out all post the same SalaryPayoutStaffRequestModel and return
        /// the same detail model; only the endpoint decides which action runs.
        /// </summary>
        public Task<Result<SalaryPayoutDetailResponseModel>> SalaryPayoutGetDetail(SalaryPayoutStaffRequestModel reqModel)
            => PostAsync<SalaryPayoutDetailResponseModel>(ApiEndpoints.GetSalaryPayoutDetail, reqModel);

        public Task<Result<SalaryPayoutDetailResponseModel>> SalaryPayoutCalculate(SalaryPayoutStaffRequestModel reqModel)
            => PostAsync<SalaryPayoutDetailResponseModel>(ApiEndpoints.CalculateSalaryPayout, reqModel);

        /// <summary>
        /// Calculate-all takes a month request model and returns its own summary type rather than a
        /// list of details.
        /// </summary>
        public Task<Result<SalaryPayoutCalculateAllResponseModel>> SalaryPayoutCalculateAll(SalaryPayoutMonthRequestModel reqModel)
            => PostAsync<SalaryPayoutCalculateAllResponseModel>(ApiEndpoints.CalculateAllSalaryPayout, reqModel);

        public Task<Result<SalaryPayoutDetailResponseModel>> SalaryPayoutPayOut(SalaryPayoutStaffRequestModel reqModel)
            => PostAsync<SalaryPayoutDetailResponseModel>(ApiEndpoints.PayOutSalaryPayout, reqModel);

        #endregion


        #region AccountsReceivable

        /// <summary>
        /// Ids in this section are long rather than int, and the full list takes an optional search
        /// term as its body.
        /// </summary>
        public Task<Result<List<AccountsReceivableResponseModel>>> AccountsReceivableList(string? searchTerm = null)
            => PostAsync<List<AccountsReceivableResponseModel>>(ApiEndpoints.GetAllAccountsReceivables, searchTerm);

        public Task<Result<PagingResponse<AccountsReceivableResponseModel>>> AccountsReceivableListPaginated(
            AccountsReceivableListRequestModel reqModel)
            => PostAsync<PagingResponse<AccountsReceivableResponseModel>>(
                ApiEndpoints.GetAccountsReceivablesPaginated,
                reqModel);

        public Task<Result<AccountsReceivableResponseModel>> AccountsReceivableCreate(AccountsReceivableRequestModel reqModel)
            => PostAsync<AccountsReceivableResponseModel>(ApiEndpoints.CreateAccountsReceivable, reqModel);

        public Task<Result<AccountsReceivableResponseModel>> GetAccountsReceivableById(long id)
            => PostAsync<AccountsReceivableResponseModel>(ApiEndpoints.GetAccountsReceivableById, id);

        public Task<Result<AccountsReceivableResponseModel>> AccountsReceivableUpdate(AccountsReceivableRequestModel reqModel)
            => PostAsync<AccountsReceivableResponseModel>(ApiEndpoints.UpdateAccountsReceivable, reqModel);

        public Task<Result<AccountsReceivableResponseModel>> AccountsReceivableDelete(long id)
            => PostAsync<AccountsReceivableResponseModel>(ApiEndpoints.DeleteAccountsReceivable, id);

        #endregion


        #region ExpenseType

        /// <summary>
        /// Expense types also use long ids and an optional search term for the full list.
        /// </summary>
        public Task<Result<List<ExpenseTypeResponseModel>>> ExpenseTypeList(string? searchTerm = null)
            => PostAsync<List<ExpenseTypeResponseModel>>(ApiEndpoints.GetAllExpenseTypes, searchTerm);

        public Task<Result<PagingResponse<ExpenseTypeResponseModel>>> ExpenseTypeListPaginated(ExpenseTypeListRequestModel reqModel)
            => PostAsync<PagingResponse<ExpenseTypeResponseModel>>(ApiEndpoints.GetExpenseTypesPaginated, reqModel);

        public Task<Result<ExpenseTypeResponseModel>> ExpenseTypeCreate(ExpenseTypeRequestModel reqModel)
            => PostAsync<ExpenseTypeResponseModel>(ApiEndpoints.CreateExpenseType, reqModel);

        public Task<Result<ExpenseTypeResponseModel>> GetExpenseTypeById(long id)
            => PostAsync<ExpenseTypeResponseModel>(ApiEndpoints.GetExpenseTypeById, id);

        public Task<Result<ExpenseTypeResponseModel>> ExpenseTypeUpdate(ExpenseTypeRequestModel reqModel)
            => PostAsync<ExpenseTypeResponseModel>(ApiEndpoints.UpdateExpenseType, reqModel);

        public Task<Result<ExpenseTypeResponseModel>> ExpenseTypeDelete(long id)
            => PostAsync<ExpenseTypeResponseModel>(ApiEndpoints.DeleteExpenseType, id);

        #endregion

    }
}
