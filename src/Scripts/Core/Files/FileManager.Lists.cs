/*
 * Loads the program's XML info lists (implant, abutment, abutment exception and anchor pin) and
 * the option file into this FileManager's shared data fields. Each list has a synchronous loader
 * that reads the file with File.ReadAllBytes and a coroutine loader that fetches it with
 * UnityWebRequest. Both kinds look first in the persistent root's INFOLIST folder and fall back to
 * the streaming assets copy, then pass the bytes to a private parser and report SUCCESS or FAIL
 * through a callback. ListFilesLoadBytes chains the synchronous loaders in a fixed order and stops
 * at the first failure. The abutment exception parser matches against the abutment list, so that
 * list must already be loaded.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using SysaTix.Core.Defines;
using System.Collections;

namespace SysaTix.Core.Files
{
    public partial class FileManager : MonoBehaviour
    {
        #region >> XML Parsing
        /// <summary>
        /// Rebuilds _abutmentData.abutmentBaseList from an Abutment document shaped as Abutment
        /// &gt; Classification &gt; Base &gt; (SubType | ContainList &gt; ContainInfo). Returns
        /// true when the walk finishes and false when the input is empty or any step throws.
        /// </summary>
        private bool IsAbutmentListParsing(byte[] xmlBytes)
        {
            // This check runs before the list is cleared, so null or empty input leaves the
            // previously loaded list untouched.
            if (xmlBytes == null || xmlBytes.Length == 0)
                return false;

            XmlNode abutmentsInfoNode = null;
            XmlNode innerCategorys = null;
            XmlNode infoNode = null;
            XmlNode containerNode = null;
            XmlNode containInfo = null;
            string classification = string.Empty;

            // The list is cleared before parsing starts. If an exception stops the parse, the list
            // keeps every Base added before the failure.
            _abutmentData.abutmentBaseList.Clear();

            try
            {
                XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
                if (xmlDoc == null || !xmlDoc.HasChildNodes)
                    return false;

                // SelectNodes on the document only matches a root element named Abutment. For any
                // other root, Item(0) is null, and the next line throws into the catch, which
                // returns false.
                abutmentsInfoNode = xmlDoc.SelectNodes("Abutment").Item(0);
                // Both version attributes are required. A missing attribute makes GetNamedItem
                // return null, and reading .Value on it throws.
                _abutmentData.highVersion = ConvertUnitEX.IntParse(abutmentsInfoNode.Attributes.GetNamedItem("highVersion").Value);
                _abutmentData.lowVersion = ConvertUnitEX.IntParse(abutmentsInfoNode.Attributes.GetNamedItem("lowVersion").Value);

                for (int i = 0; i < abutmentsInfoNode.ChildNodes.Count; i++)
                {
                    innerCategorys = abutmentsInfoNode.ChildNodes[i];

                    // Only Classification children are read and other element names are skipped.
                    // Its type attribute is copied into every Base beneath it as the
                    // classification string.
                    if (string.Equals("Classification", innerCategorys.Name))
                    {
                        classification = innerCategorys.Attributes.GetNamedItem("type").Value;
                        for (int j = 0; j < innerCategorys.ChildNodes.Count; j++)
                        {
                            infoNode = innerCategorys.ChildNodes[j];

                            if (string.Equals("Base", infoNode.Name))
                            {
                                // index, type and typeName are required attributes. The three
                                // collections are created empty here and filled from the child
                                // loop below.
                                AbutmentBaseData bData = new AbutmentBaseData()
                                {
                                    index = ConvertUnitEX.IntParse(infoNode.Attributes.GetNamedItem("index").Value),
                                    type = ConvertUnitEX.IntParse(infoNode.Attributes.GetNamedItem("type").Value),
                                    classification = classification,
                                    typeName = infoNode.Attributes.GetNamedItem("typeName").Value,
                                    subtypes = new System.Collections.Generic.List<AbutmentSubTypeData>(),
                                    showContains = new System.Collections.Generic.List<AbutmentContainInfo>(),
                                    modelPackHeaders = new System.Collections.Generic.Dictionary<string, ModelPackHeader>()
                                };

                                // The Base is added before its children are read. If a child
                                // throws, the list keeps this Base with only the subtypes and
                                // contain entries parsed so far.
                                _abutmentData.abutmentBaseList.Add(bData);

                                for (int k = 0; k < infoNode.ChildNodes.Count; k++)
                                {
                                    containerNode = infoNode.ChildNodes[k];

                                    // Only SubType and ContainList children are handled. Any other
                                    // element name falls through the switch and is ignored.
                                    switch (containerNode.Name)
                                    {
                                        case "SubType":
                                            // All five attributes are required. offset_height goes
                                            // through FloatParse and the other numeric fields go
                                            // through IntParse.
                                            AbutmentSubTypeData subtypeData = new AbutmentSubTypeData()
                                            {
                                                index = ConvertUnitEX.IntParse(containerNode.Attributes.GetNamedItem("index").Value),
                                                type = ConvertUnitEX.IntParse(containerNode.Attributes.GetNamedItem("type").Value),
                                                typeName = containerNode.Attributes.GetNamedItem("typeName").Value,
                                                fileName = containerNode.Attributes.GetNamedItem("fileName").Value,
                                                offset_height = ConvertUnitEX.FloatParse(containerNode.Attributes.GetNamedItem("offset_height").Value)
                                            };

                                            bData.subtypes.Add(subtypeData);
                                            break;

                                        case "ContainList":
                                            for (int m = 0; m < containerNode.ChildNodes.Count; m++)
                                            {
                                                containInfo = containerNode.ChildNodes[m];

                                                // This is a substring test, so any element whose
                                                // name contains ContainInfo is accepted, not only an
                                                // exact ContainInfo.
                                                if (containInfo.Name.Contains("ContainInfo"))
                                                {
                                                    AbutmentContainInfo infoData = new AbutmentContainInfo();
                                                    // manufacturer_code is required. Unlike system_code
                                                    // below, a missing value here throws and fails the
                                                    // whole parse.
                                                    infoData.manufacturer = containInfo.Attributes.GetNamedItem("manufacturer_code").Value;

                                                     // system_code is optional. When present it is split
                                                     // on commas without trimming, so "A,B" gives
                                                     // ["A","B"] and "A, B" gives ["A"," B"]. When
                                                     // absent, systems is null, not an empty array.
                                                     if (containInfo.Attributes.GetNamedItem("system_code") != null)
                                                         infoData.systems = containInfo.Attributes.GetNamedItem("system_code").Value.Split(',');
                                                    else
                                                        infoData.systems = null;

                                                    bData.showContains.Add(infoData);
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The log adds Environment.TickCount, the millisecond counter, so failures can be
                // told apart in time.
                Debug.Log("abutment list load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds exception data to bases that already exist in _abutmentData.abutmentBaseList,
        /// matching each Base element by its type. Nothing is cleared here. Each matching SubType
        /// node is handed to SetAbutmentExceptionList along with the matched base.
        /// </summary>
        private bool IsAbutmentExceptionListParsing(byte[] xmlBytes)
        {
            // Null or empty input returns false, and the abutment data is not touched.
            if (xmlBytes == null || xmlBytes.Length == 0)
                return false;

            XmlNode abutmentsInfoNode = null;
            XmlNode infoNode = null;
            XmlNode containerNode = null;

            int basetype = 0;

            try
            {
                XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
                if (xmlDoc == null || !xmlDoc.HasChildNodes)
                    return false;

                // The root element must be named AbutmentException. Otherwise Item(0) is null and
                // the attribute read throws into the catch.
                abutmentsInfoNode = xmlDoc.SelectNodes("AbutmentException").Item(0);
                // These assignments overwrite the highVersion and lowVersion values that
                // IsAbutmentListParsing stored in the same _abutmentData.
                _abutmentData.highVersion = ConvertUnitEX.IntParse(abutmentsInfoNode.Attributes.GetNamedItem("highVersion").Value);
                _abutmentData.lowVersion = ConvertUnitEX.IntParse(abutmentsInfoNode.Attributes.GetNamedItem("lowVersion").Value);

                for (int i = 0; i < abutmentsInfoNode.ChildNodes.Count; i++)
                {
                    infoNode = abutmentsInfoNode.ChildNodes[i];

                    if (string.Equals("Base", infoNode.Name))
                    {
                        // type is the only attribute read from a Base here. A missing type throws
                        // and fails the parse.
                        basetype = ConvertUnitEX.IntParse(infoNode.Attributes.GetNamedItem("type").Value);
                        // Find returns the first base whose type equals basetype. If several bases
                        // share a type, only the first gets these exceptions. If none match, the
                        // whole Base element is skipped without error, so a run before the
                        // abutment list is loaded still returns true.
                        AbutmentBaseData bData = _abutmentData.abutmentBaseList.Find((AbutmentBaseData x) => x.type == basetype);

                        if (bData != null)
                        {
                            for (int x = 0; x < infoNode.ChildNodes.Count; x++)
                            {
                                containerNode = infoNode.ChildNodes[x];

                                // Only SubType children are forwarded. Other element names under a
                                // Base are ignored.
                                if (string.Equals("SubType", containerNode.Name))
                                {
                                    SetAbutmentExceptionList(containerNode, bData);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("abutment exception list load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds _anchorPinData.anchorPinInfoLists from an AnchorPin root whose detail children
        /// each become one AnchorPinList entry. Returns false on empty input or on any exception.
        /// </summary>
        private bool IsAnchorPinListParsing(byte[] xmlBytes)
        {
            if (xmlBytes == null || xmlBytes.Length == 0)
                return false;

            XmlNode pinInfoNode = null;
            XmlNodeList pinInfoNodes = null;

            XmlNode itemNode = null;

            // Cleared after the empty-input check, so a failed parse can leave a partially filled
            // list.
            _anchorPinData.anchorPinInfoLists.Clear();

            try
            {
                XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
                if (xmlDoc == null || !xmlDoc.HasChildNodes)
                    return false;

                // The root must be named AnchorPin. Any other root gives a null node, and the
                // attribute read throws into the catch.
                pinInfoNode = xmlDoc.SelectNodes("AnchorPin").Item(0);
                _anchorPinData.highVersion = ConvertUnitEX.IntParse(pinInfoNode.Attributes.GetNamedItem("highVersion").Value);
                _anchorPinData.lowVersion = ConvertUnitEX.IntParse(pinInfoNode.Attributes.GetNamedItem("lowVersion").Value);

                pinInfoNodes = pinInfoNode.ChildNodes;


                for (int i = 0; i < pinInfoNodes.Count; i++)
                {
                    itemNode = pinInfoNodes[i];

                    // The name comparison is exact and case-sensitive. Children not named detail
                    // are skipped.
                    if (itemNode.Name.Equals("detail"))
                    {
                        // All five attributes are required. system is stored as one string, with
                        // no comma splitting as in the abutment contain list.
                        AnchorPinList tmpAnchorPinList = new AnchorPinList()
                        {
                            type = ConvertUnitEX.IntParse(itemNode.Attributes.GetNamedItem("type").Value),
                            fileName = itemNode.Attributes.GetNamedItem("fileName").Value,
                            diameter = ConvertUnitEX.FloatParse(itemNode.Attributes.GetNamedItem("diameter").Value),
                            length = ConvertUnitEX.FloatParse(itemNode.Attributes.GetNamedItem("length").Value),
                            system = itemNode.Attributes.GetNamedItem("system").Value
                        };

                        _anchorPinData.anchorPinInfoLists.Add(tmpAnchorPinList);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("anchor pin list load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return false;
            }

            return true;
        }
        #endregion

        #region >> DataLoad
        /// <summary>
        /// Loads the implant list synchronously and invokes the callback once before returning,
        /// with SUCCESS only when IsImplantListParsing returns true. Read and parse exceptions are
        /// caught and reported as FAIL.
        /// </summary>
        public void ImplantListLoadBytes(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            // No separator is inserted between root and relative path, so the result is only a
            // valid path if the root string already ends with one.
            pathBuilder.Append(FilePath.GetPersistentPath());
            pathBuilder.Append("INFOLIST/ImplantList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                // Remove(0, Length) empties the builder for reuse. The fallback path is not
                // checked for existence; if it is missing too, ReadAllBytes throws and the catch
                // reports FAIL.
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsPath());
                pathBuilder.Append("INFOLIST/ImplantList.xml");
            }

            bool isSuccess = false;
            try
            {
                // Any exception from reading or parsing leaves isSuccess false, so the callback
                // gets FAIL.
                byte[] data = System.IO.File.ReadAllBytes(pathBuilder.ToString());
                isSuccess = IsImplantListParsing(data);
            }
            catch (Exception e)
            {
                Debug.Log("ImplantListLoadBytes fail : " + e.Message);
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            // Unloading of unreferenced Unity assets starts on both outcomes, after the callback
            // has run.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Coroutine form of the implant loader that must be driven by StartCoroutine. The callback
        /// runs only after the web request finishes, so callers cannot rely on the data right after
        /// starting it.
        /// </summary>
        public IEnumerator ImplantListLoad(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            // Uses the *FilePath root helpers rather than those of the synchronous loader.
            // File.Exists is checked against the same string that is later passed to
            // UnityWebRequest.Get.
            pathBuilder.Append(FilePath.GetPersistentFilePath());
            pathBuilder.Append("INFOLIST/ImplantList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsFilePath());
                pathBuilder.Append("INFOLIST/ImplantList.xml");
            }

            UnityWebRequest request = UnityWebRequest.Get(pathBuilder.ToString());
            // Suspends the coroutine until the request completes.
            yield return request.SendWebRequest();

            bool isSuccess = false;
            // Only connection and protocol errors are handled as failures here. Any other result
            // goes on to parsing the downloaded bytes.
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                //  성공적으로 다운로드 후처리 과정
                try
                {
                    // Parse exceptions are caught so the callback still runs, with FAIL.
                    isSuccess = IsImplantListParsing(request.downloadHandler.data);
                }
                catch (Exception e)
                {
                    Debug.Log("ImplantListLoad fail : " + e.Message);
                }
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            // The request is disposed after the callback has run.
            request.Dispose();
            Resources.UnloadUnusedAssets();
            yield break;
        }

        /// <summary>
        /// Synchronous abutment loader that follows the same persistent-then-streaming lookup and
        /// callback rules as ImplantListLoadBytes. It fills the base list that the exception loader
        /// later matches against.
        /// </summary>
        public void AbutmentListLoadBytes(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            pathBuilder.Append(FilePath.GetPersistentPath());
            pathBuilder.Append("INFOLIST/AbutmentList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsPath());
                pathBuilder.Append("INFOLIST/AbutmentList.xml");
            }

            bool isSuccess = false;
            try
            {
                byte[] data = System.IO.File.ReadAllBytes(pathBuilder.ToString());
                // On success, abutmentBaseList holds the freshly parsed bases.
                isSuccess = IsAbutmentListParsing(data);
            }
            catch (Exception e)
            {
                Debug.Log("AbutmentListLoadBytes fail : " + e.Message);
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Coroutine form of the abutment loader, with the same lookup, error handling and callback
        /// order as ImplantListLoad.
        /// </summary>
        public IEnumerator AbutmentListLoad(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            pathBuilder.Append(FilePath.GetPersistentFilePath());
            pathBuilder.Append("INFOLIST/AbutmentList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsFilePath());
                pathBuilder.Append("INFOLIST/AbutmentList.xml");
            }

            UnityWebRequest request = UnityWebRequest.Get(pathBuilder.ToString());
            yield return request.SendWebRequest();

            bool isSuccess = false;
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                //  성공적으로 다운로드 후처리 과정
                try
                {
                    // The downloaded bytes replace the abutment base list through
                    // IsAbutmentListParsing.
                    isSuccess = IsAbutmentListParsing(request.downloadHandler.data);
                }
                catch (Exception e)
                {
                    Debug.Log("AbutmentListLoad fail : " + e.Message);
                }
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            Resources.UnloadUnusedAssets();
            yield break;
        }

        /// <summary>
        /// Synchronous loader for the abutment exception list. Call it after the abutment list has
        /// loaded, because its parser only updates bases already in that list.
        /// </summary>
        public void AbutmentExceptionListLoadBytes(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            pathBuilder.Append(FilePath.GetPersistentPath());
            pathBuilder.Append("INFOLIST/AbutmentExceptionList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsPath());
                pathBuilder.Append("INFOLIST/AbutmentExceptionList.xml");
            }

            bool isSuccess = false;
            try
            {
                byte[] data = System.IO.File.ReadAllBytes(pathBuilder.ToString());
                // If no bases are loaded yet, every Base lookup misses and this still returns true
                // with nothing applied.
                isSuccess = IsAbutmentExceptionListParsing(data);
            }
            catch (Exception e)
            {
                Debug.Log("AbutmentExceptionListLoadBytes fail : " + e.Message);
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Coroutine form of the exception loader. It has the same ordering need on the abutment
        /// list as the synchronous form.
        /// </summary>
        public IEnumerator AbutmentExceptionListLoad(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            pathBuilder.Append(FilePath.GetPersistentFilePath());
            pathBuilder.Append("INFOLIST/AbutmentExceptionList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsFilePath());
                pathBuilder.Append("INFOLIST/AbutmentExceptionList.xml");
            }

            UnityWebRequest request = UnityWebRequest.Get(pathBuilder.ToString());
            yield return request.SendWebRequest();

            bool isSuccess = false;
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                //  성공적으로 다운로드 후처리 과정
                try
                {
                    // Exceptions are applied to the currently loaded abutment bases.
                    isSuccess = IsAbutmentExceptionListParsing(request.downloadHandler.data);
                }
                catch (Exception e)
                {
                    Debug.Log("AbutmentExceptionListLoad fail : " + e.Message);
                }
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            Resources.UnloadUnusedAssets();
            yield break;
        }

        /// <summary>
        /// Synchronous anchor pin loader that follows the same lookup and callback rules as the
        /// other synchronous loaders.
        /// </summary>
        public void AnchorPinListLoadBytes(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            pathBuilder.Append(FilePath.GetPersistentPath());
            pathBuilder.Append("INFOLIST/AnchorPinList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsPath());
                pathBuilder.Append("INFOLIST/AnchorPinList.xml");
            }

            bool isSuccess = false;
            try
            {
                byte[] data = System.IO.File.ReadAllBytes(pathBuilder.ToString());
                isSuccess = IsAnchorPinListParsing(data);
            }
            catch (Exception e)
            {
                Debug.Log("AnchorPinListLoadBytes fail : " + e.Message);
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Coroutine form of the anchor pin loader.
        /// </summary>
        public IEnumerator AnchorPinListLoad(Action<FileLoadState> call)
        {
            StringBuilder pathBuilder = new StringBuilder();

            pathBuilder.Append(FilePath.GetPersistentFilePath());
            pathBuilder.Append("INFOLIST/AnchorPinList.xml");

            // persistent 데이터가 없는 경우 streaming 경로 데이터를 읽도록함
            if (System.IO.File.Exists(pathBuilder.ToString()) == false)
            {
                pathBuilder.Remove(0, pathBuilder.Length);
                pathBuilder.Append(FilePath.GetStreamingAssetsFilePath());
                pathBuilder.Append("INFOLIST/AnchorPinList.xml");
            }

            UnityWebRequest request = UnityWebRequest.Get(pathBuilder.ToString());
            yield return request.SendWebRequest();

            bool isSuccess = false;
            if (request.result == UnityWebRequest.Result.ConnectionError ||
                request.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.Log(request.error);
            }
            else
            {
                //  성공적으로 다운로드 후처리 과정
                try
                {
                    // The anchor pin list is rebuilt from the downloaded bytes.
                    isSuccess = IsAnchorPinListParsing(request.downloadHandler.data);
                }
                catch (Exception e)
                {
                    Debug.Log("AnchorPinListLoad fail : " + e.Message);
                }
            }

            if (call != null)
                call.Invoke(isSuccess ? FileLoadState.SUCCESS : FileLoadState.FAIL);

            Resources.UnloadUnusedAssets();
            yield break;
        }

        /// <summary>
        /// Runs the list and model pack header loaders in this order: implant list, implant packs,
        /// abutment list, abutment exceptions, abutment packs, anchor pin list, anchor pin packs.
        /// The callback is invoked only on failure, with the ErrorCode of the failing step, and
        /// nothing is reported when every step succeeds.
        /// </summary>
        public void ListFilesLoadBytes(Action<ErrorCode, FileLoadState> call)
        {
            // Captured by every step's lambda. A failing step sets it to false, and the following
            // check then stops the chain.
            bool isSuccess = true;

            // ImplantListLoadBytes invokes this lambda before it returns, so the flag is already
            // updated when the next check runs.
            ImplantListLoadBytes((FileLoadState state) =>
            {
                if (state != FileLoadState.SUCCESS)
                {
                    if (call != null)
                        call(ErrorCode.Implant_List_Loading_Fail, state);

                    isSuccess = false;
                }
            });

            // Each check reads the flag written by the previous step's callback. Later loaders are
            // skipped after a failure, so at most one error is reported.
            if (!isSuccess)
                return;
            else
            {
                ImplantModelPackHeaderLoadBytes((FileLoadState state) =>
                {
                    if (state != FileLoadState.SUCCESS)
                    {
                        if (call != null)
                            call(ErrorCode.Implant_Model_Pack_Loading_Fail, state);

                        isSuccess = false;
                    }
                });
            }

            if (!isSuccess)
                return;
            else
            {
                // The abutment list is loaded before the exception list, which the exception
                // parser needs in order to match bases by type.
                AbutmentListLoadBytes((FileLoadState state) =>
                {
                    if (state != FileLoadState.SUCCESS)
                    {
                        if (call != null)
                            call(ErrorCode.Abutment_List_Loading_Fail, state);

                        isSuccess = false;
                    }
                });
            }

            if (!isSuccess)
                return;
            else
            {
                // Runs only after the abutment list succeeded, so the bases it matches against are
                // present.
                AbutmentExceptionListLoadBytes((FileLoadState state) =>
                {
                    if (state != FileLoadState.SUCCESS)
                    {
                        if (call != null)
                            call(ErrorCode.Abutment_Exception_List_Loading_Fail, state);

                        isSuccess = false;
                    }
                });
            }

            if (!isSuccess)
                return;
            else
            {
               AbutmentModelPackHeaderLoadBytes((FileLoadState state) =>
               {
                   if (state != FileLoadState.SUCCESS)
                   {
                       if (call != null)
                           call(ErrorCode.Abutment_Model_Pack_Loading_Fail, state);

                       isSuccess = false;
                   }
               });
            }

            if (!isSuccess)
                return;
            else
            {
                // The anchor pin list is loaded after all abutment steps have passed.
                AnchorPinListLoadBytes((FileLoadState state) =>
                {
                    if (state != FileLoadState.SUCCESS)
                    {
                        if (call != null)
                            call(ErrorCode.Anchor_pin_List_Loading_Fail, state);

                        isSuccess = false;
                    }
                });
            }

            if (!isSuccess)
                return;
            else
            {
                AnchorPinPackHeaderLoadBytes((FileLoadState state) =>
                {
                    if (state != FileLoadState.SUCCESS)
                    {
                        if (call != null)
                            call(ErrorCode.Anchor_pin_Model_Pack_Loading_Fail, state);

                        isSuccess = false;
                    }
                });
            }
        }

        /// <summary>
        /// Recursively deletes the persistent INFOLIST folder if it exists. After this, every list
        /// loader falls back to the streaming assets copies.
        /// </summary>
        public void PersistentListFolderDelete()
        {
            string listFolder = string.Format("{0}{1}", FilePath.GetPersistentPath(), "INFOLIST/");
            if (Directory.Exists(listFolder))
                Directory.Delete(listFolder, true);
        }
        #endregion

        #region >> Option Save, Load
        /// <summary>
        /// Reads the option file from the persistent OPTION folder into _optionValue. Options have
        /// no streaming fallback and no callback.
        /// </summary>
        public void OptionLoadBytes()
        {
            StringBuilder optionPath = new StringBuilder();
            optionPath.Append(FilePath.GetPersistentPath());
            optionPath.Append("OPTION/");
            optionPath.Append("option.xml");

            // A missing option file returns at once, leaving _optionValue as it was and skipping
            // UnloadUnusedAssets.
            if (!File.Exists(optionPath.ToString()))
                return;

            try
            {
                byte[] data = File.ReadAllBytes(optionPath.ToString());
                // The parse result is discarded. A failure is only logged by IsOptionParsing and
                // the catch below.
                IsOptionParsing(data);
            }
            catch (Exception e)
            {
                Debug.Log("OptionLoadBytes fail ! : " + e.Message);
            }

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Copies the Options root's attributes into _optionValue and returns false on empty input
        /// or on any exception. After parsing, a background colour equal to white, or with r, g or
        /// b above 1 (for example r = 200 from a 0–255 scale), is replaced by
        /// OptionValue.DefaultBGColor; alpha is not checked.
        /// </summary>
        private bool IsOptionParsing(byte[] xmlBytes)
        {
            if (xmlBytes == null || xmlBytes.Length == 0)
                return false;

            try
            {
                XmlDocument xmlDoc = XmlDocumentEX.LoadXmlDocument(xmlBytes);
                if (xmlDoc == null || !xmlDoc.HasChildNodes)
                    return false;

                // The root must be named Options. Otherwise Item(0) is null and the next read
                // throws into the catch.
                XmlNode optionNode = xmlDoc.SelectNodes("Options").Item(0);
                _optionValue.language = optionNode.Attributes.GetNamedItem("language").Value;
                // The background channels are written one by one into projectBGColor.
                _optionValue.projectBGColor.a = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("bg_a").Value);
                _optionValue.projectBGColor.r = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("bg_r").Value);
                _optionValue.projectBGColor.g = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("bg_g").Value);
                _optionValue.projectBGColor.b = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("bg_b").Value);
                _optionValue.ctCamZoomSpeed = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("ct_zoom").Value);
                _optionValue.ctCamMoveSpeed = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("ct_move").Value);
                _optionValue.stlCamZoomSpeed = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("stl_zoom").Value);
                _optionValue.stlCamMoveSpeed = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("stl_move").Value);
                _optionValue.stlCamRotateSpeed = ConvertUnitEX.FloatParse(optionNode.Attributes.GetNamedItem("stl_rotate").Value);
                // The attributes from language through sound are required and assigned in order.
                // If one is missing, the throw leaves the fields before it already overwritten and
                // the later ones unchanged.
                _optionValue.useEffectSound = ConvertUnitEX.BoolParse(optionNode.Attributes.GetNamedItem("sound").Value);

                // The attributes from here on are optional. When absent, the matching _optionValue
                // field keeps its current value.
                if (optionNode.Attributes.GetNamedItem("history") != null)
                    _optionValue.showHistory = ConvertUnitEX.BoolParse(optionNode.Attributes.GetNamedItem("history").Value);

                // The integer is cast straight to DentalType with no range check, so any parsed
                // number is accepted.
                if (optionNode.Attributes.GetNamedItem("dental_type") != null)
                    _optionValue.dentalType = (DentalType)(ConvertUnitEX.IntParse(optionNode.Attributes.GetNamedItem("dental_type").Value));

                if (optionNode.Attributes.GetNamedItem("resolution_w") != null)
                    _optionValue.resolution_w = ConvertUnitEX.IntParse(optionNode.Attributes.GetNamedItem("resolution_w").Value);

                if (optionNode.Attributes.GetNamedItem("resolution_h") != null)
                    _optionValue.resolution_h = ConvertUnitEX.IntParse(optionNode.Attributes.GetNamedItem("resolution_h").Value);

                if (optionNode.Attributes.GetNamedItem("fullscreen") != null)
                    _optionValue.fullscreen = ConvertUnitEX.BoolParse(optionNode.Attributes.GetNamedItem("fullscreen").Value);

                // 0.0.36 - 배경색상 초기화  오류 잡힐때까지 보호
                if (_optionValue.projectBGColor == Color.white || 1f < _optionValue.projectBGColor.r || 1f < _optionValue.projectBGColor.g || 1f < _optionValue.projectBGColor.b)
                    _optionValue.projectBGColor = OptionValue.DefaultBGColor;
            }
            catch (Exception e)
            {
                // Failures are logged with Environment.TickCount and reported as false.
                // _optionValue keeps whatever was assigned before the exception.
                Debug.Log("option xml load fail : " + Environment.TickCount.ToString() + " / " + e.Message);
                return false;
            }

            return true;
        }
        #endregion
    }
}
