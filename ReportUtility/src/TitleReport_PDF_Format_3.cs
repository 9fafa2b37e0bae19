/*
 * Builds the PDF title page as one iTextSharp chapter and adds it to the Document passed in by the
 * caller. Generate(Document) lays out the centred report title and company name, then attaches an
 * optional additional-information section, an optional batch/test list and an optional data-logger
 * section. Batch rows are filtered on field values and can include a version number. Each logger
 * gets its own labelled list instead of a table row, and calibration rows appear only when they
 * hold text. The chapter is added to the document last, and the parameterless Generate is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using iTextSharp.text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using iTextSharp.text.pdf;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Title-page variant that filters batch rows on values and describes each data logger with its
    /// own list of labelled rows.
    /// </summary>
    class TitleReport_PDF_Format_3 : TitleReport
    {
        /// <summary>
        /// Scales the fractional Margins entries by the page size, using width for the horizontal
        /// pair and height for top and bottom. For example, 0.1 on an 842-point-high page gives an
        /// 84.2-point top margin.
        /// </summary>
        private void SetMargins(Document document)
        {
            float width = document.PageSize.Width;
            float height = document.PageSize.Height;

            document.SetMargins(width * Margins[ReportConstants.RIGHT_MARGIN_INDEX], width * Margins[ReportConstants.RIGHT_MARGIN_INDEX], height * Margins[ReportConstants.TOP_MARGIN_INDEX], height * Margins[ReportConstants.BOTTOM_MARGIN_INDEX]);
        }
        #region Generate

        internal override void Generate(Document document)
        {

            Paragraph titlePara1 = new Paragraph(ReportInputs.ReportTitle, ReportConstants.REPORT_TITLE_FONT);
            titlePara1.SetAlignment("CENTER");
            // NumberDepth 0 stops iTextSharp from printing the chapter number in front of the
            // report title.
            Chapter chapter = new Chapter(titlePara1, 1);
            chapter.NumberDepth = 0;

            Paragraph titlePara2 = new Paragraph(ReportInputs.CompanyName, ReportConstants.REPORT_SUB_TITLE_FONT);
            titlePara2.SetAlignment("CENTER");
            chapter.Add(titlePara2);

            // A two-space paragraph serves as a one-line spacer; this same object is added again
            // as the gap in later sections.
            Paragraph blankRow = new Paragraph("  ");
            chapter.Add(blankRow);
            // The additional-information section exists only for a non-empty string. A new spacer
            // is created here, and the batch section reuses it afterwards.
            if (ReportInputs.AdditionalInformation != "")
            {
                Paragraph titlePara3 = new Paragraph(ReportInputs.AdditionalInformation, ReportConstants.TITLE_PAGE_TEXT_FONT);
                Section section = chapter.AddSection(titlePara3, 0);
                blankRow = new Paragraph("  ");
                section.Add(blankRow);
            }
            // The stored start and stop values are tick counts for the DateTime(long) constructor.
            // Invariant-culture formatting keeps the printed dates the same on every machine.
            DateTime st = new DateTime(BatchInfo.BatchStartTime);
            DateTime et = new DateTime(BatchInfo.BatchStopTime);
            string start_time = st.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            string stop_time = et.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);

            if (ReportInputs.IsBatchInfoInReport)
            {
                Paragraph titlePara4 = new Paragraph("Batch/Test Details :", ReportConstants.TITLE_PAGE_TOPIC_FONT);
                Section section = chapter.AddSection(titlePara4, 0);
                // An unnumbered list with a 10-point symbol indent. It is filled row by row and
                // added to the section once the optional version row has been decided.
                List list = new List(false, 10);
                section.Add(blankRow);

                // Here the custom fields are filtered on their value: a named field with an empty
                // value is left out. A value with an empty name still prints, as " : value",
                // because an empty key upper-cases to an empty string.
                Paragraph fn1 = new Paragraph();
                fn1.Add(new Chunk(BatchInfo.Field1.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn1.Add(new Chunk(BatchInfo.Field1.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field1.Value.Length > 0)
                    list.Add(new ListItem(fn1));

                Paragraph fn2 = new Paragraph();
                fn2.Add(new Chunk(BatchInfo.Field2.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn2.Add(new Chunk(BatchInfo.Field2.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field2.Value.Length > 0)
                    list.Add(new ListItem(fn2));

                Paragraph fn3 = new Paragraph();
                fn3.Add(new Chunk(BatchInfo.Field3.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn3.Add(new Chunk(BatchInfo.Field3.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field3.Value.Length > 0)
                    list.Add(new ListItem(fn3));

                Paragraph fn4 = new Paragraph();
                fn4.Add(new Chunk(BatchInfo.Field4.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn4.Add(new Chunk(BatchInfo.Field4.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field4.Value.Length > 0)
                    list.Add(new ListItem(fn4));

                Paragraph fn5 = new Paragraph();
                fn5.Add(new Chunk(BatchInfo.Field5.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn5.Add(new Chunk(BatchInfo.Field5.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field5.Value.Length > 0)
                    list.Add(new ListItem(fn5));

                Paragraph fn6 = new Paragraph();
                fn6.Add(new Chunk(BatchInfo.Field6.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn6.Add(new Chunk(BatchInfo.Field6.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field6.Value.Length > 0)
                    list.Add(new ListItem(fn6));

                // Start and stop times are always listed, whatever the custom fields contain.
                Paragraph st1 = new Paragraph();
                st1.Add(new Chunk("START DATE AND TIME : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                st1.Add(new Chunk(start_time, ReportConstants.TITLE_PAGE_TEXT_FONT));
                list.Add(new ListItem(st1));

                Paragraph en1 = new Paragraph();
                en1.Add(new Chunk("STOP DATE AND TIME : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                en1.Add(new Chunk(stop_time, ReportConstants.TITLE_PAGE_TEXT_FONT));
                list.Add(new ListItem(en1));


                // The version row appears only for a positive VersionNo, so a value of 0 or any
                // negative number hides it. When shown, it sits last in the list, after the stop
                // time.
                if (ReportInputs.VersionNo > 0)
                {
                    Paragraph rv1 = new Paragraph();
                    rv1.Add(new Chunk("VERSION NUMBER : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    rv1.Add(new Chunk(ReportInputs.VersionNo.ToString(), ReportConstants.TITLE_PAGE_TEXT_FONT));
                    list.Add(new ListItem(rv1));
                }

                section.Add(list);

                // Adding blank row to provide spacing
                section.Add(blankRow);
                section.Add(blankRow);
            }

            if (ReportInputs.IsDeviceInfoInReport)
            {
                Paragraph titlePara5 = new Paragraph("Data Logger Details :", ReportConstants.TITLE_PAGE_TOPIC_FONT);
                Section section = chapter.AddSection(titlePara5, 0);
                // Every device gets a fresh List, so its rows start a separate list, preceded by a
                // one-space paragraph as a separator. With no devices, the section holds only its
                // heading.
                foreach (DeviceInfo device_info in DeviceInfo)
                {
                    List list = new List(false, 10);
                    // Adding blank row to provide spacing
                    Paragraph blankLine = new Paragraph(" ");
                    section.Add(blankLine);

                    // Name, make, range, model, accuracy and serial number are always listed, even
                    // when their strings are empty; the range text comes from GetSensorType.
                    Paragraph p1 = new Paragraph();
                    p1.Add(new Chunk("NAME : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p1.Add(new Chunk(device_info.DeviceName, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    list.Add(new ListItem(p1));

                    Paragraph p2 = new Paragraph();
                    p2.Add(new Chunk("MAKE : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p2.Add(new Chunk(device_info.CompanyName, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    list.Add(new ListItem(p2));

                    Paragraph p3 = new Paragraph();
                    p3.Add(new Chunk("RANGE : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p3.Add(new Chunk(device_info.GetSensorType, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    list.Add(new ListItem(p3));

                    Paragraph p4 = new Paragraph();
                    p4.Add(new Chunk("MODEL : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p4.Add(new Chunk(device_info.ProductCode, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    list.Add(new ListItem(p4));

                    Paragraph p5 = new Paragraph();
                    p5.Add(new Chunk("ACCURACY : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p5.Add(new Chunk(device_info.Accuracy, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    list.Add(new ListItem(p5));

                    Paragraph p6 = new Paragraph();
                    p6.Add(new Chunk("SERIAL No. : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p6.Add(new Chunk(device_info.SerialNumber, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    list.Add(new ListItem(p6));

                    // Each of the three calibration rows is dropped on its own when its string is
                    // empty. A device can therefore show a certificate number without a validity
                    // date or certifying agency.
                    Paragraph p7 = new Paragraph();
                    p7.Add(new Chunk("CALIBRATION CERTIFICATE No. : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p7.Add(new Chunk(device_info.CalibrationCertificateNumber, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    if (device_info.CalibrationCertificateNumber.Length > 0)
                        list.Add(new ListItem(p7));

                    Paragraph p8 = new Paragraph();
                    p8.Add(new Chunk("VALID UP TO : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p8.Add(new Chunk(device_info.CalibrationCertificateValidityUpto, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    if (device_info.CalibrationCertificateValidityUpto.Length > 0)
                        list.Add(new ListItem(p8));

                    Paragraph p9 = new Paragraph();
                    p9.Add(new Chunk("CERTIFYING AGENCY : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                    p9.Add(new Chunk(device_info.CalibratedBy, ReportConstants.TITLE_PAGE_TEXT_FONT));
                    if (device_info.CalibratedBy.Length > 0)
                        list.Add(new ListItem(p9));

                    // The list is added inside the loop, so the devices appear in the order
                    // DeviceInfo enumerates them, each block after its spacer.
                    section.Add(list);
                }
            }
            // The chapter goes into the document only after all sections and device lists are
            // attached.
            document.Add(chapter);
        }

        /// <summary>
        /// This format renders only into an iTextSharp Document; calling the string-returning
        /// overload always throws NotSupportedException.
        /// </summary>
        internal override string Generate()
        {
            throw new NotSupportedException();
        }
        #endregion




    }
}
