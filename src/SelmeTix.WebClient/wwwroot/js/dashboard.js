// Dashboard page: widgets, their events and the filters they share.
// Each widget element gets ABI_EVENT_INIT once, then ABI_EVENT_REFRESH whenever it must load its data again.
const ABI_EVENT_INIT = 'abi-init';
const ABI_EVENT_REFRESH = 'abi-refresh';

// Defaults of the speedometer (ECharts gauge); a widget's Properties override them.
const echarts_speedometer_options = {
    series: [{
        type: 'gauge',
        min: 0,
        max: 100,
        progress: { show: true, width: 14 },
        axisLine: { lineStyle: { width: 14 } },
        detail: { valueAnimation: true, formatter: '{value}', fontSize: 24 },
        data: [{ value: 0 }]
    }]
};

document.dashboardManager = {
    chart: {},
    widget: new Map(),
    // column -> {key, type, values}, set by sendEvent
    filters: {},
    debug: false,

    log: function (...args) {
        if (this.debug) console.log(...args);
    },

    spinner: function (id, action) {
        document.getElementById(id)?.classList.toggle('loading', action === 'show');
    },

    // A widget whose data is HTML: on refresh it posts its filter and shows the answer in #{id}-content.
    createListeners: function (id) {
        const manager = this;
        const element = document.getElementById(id);
        element.addEventListener(ABI_EVENT_INIT, function () {
            manager.widget.get(id).initialized = true;
        });
        element.addEventListener(ABI_EVENT_REFRESH, function () {
            manager.spinner(id, 'show');
            $.post('/Ajax/Index?handler=Data&id=' + id, { filter: manager.getFilterStringify(id) })
                .done(function (html) { $('#' + id + '-content').html(html); })
                .fail(function (response) { manager.log('refresh-error', id, response); })
                .always(function () { manager.spinner(id, 'hide'); });
        });
    },

    // Stores an Equal condition for the column (an empty value removes it) and refreshes the widgets subscribed to it.
    sendEvent: function (sourceId, column, value) {
        const values = (Array.isArray(value) ? value : [value]).filter(v => v !== undefined && v !== null && v !== '').map(String);
        if (values.length) {
            this.filters[column] = { key: column, type: 'Equal', values: values };
        } else {
            delete this.filters[column];
        }
        this.log('event', sourceId, column, values);
        this.widget.forEach(function (w, id) {
            if (id !== sourceId && w.subscriptions.includes(column)) {
                document.getElementById(id).dispatchEvent(new Event(ABI_EVENT_REFRESH));
            }
        });
    },

    // The stored conditions of the columns the widget subscribes to.
    getFilter: function (id) {
        const w = this.widget.get(id);
        return (w ? w.subscriptions : []).filter(c => this.filters[c]).map(c => this.filters[c]);
    },

    getFilterStringify: function (id) {
        return JSON.stringify(this.getFilter(id));
    },

    // Moves each widget into its template cradle, then initializes and loads all widgets.
    start: function (autoRefreshSec) {
        const manager = this;
        const widgets = document.querySelectorAll('.widget');
        widgets.forEach(function (element) {
            const cradle = element.dataset.cradle ? document.getElementById(element.dataset.cradle) : null;
            if (cradle) cradle.appendChild(element);
            manager.widget.set(element.id, { initialized: false, subscriptions: JSON.parse(element.dataset.subscriptions || '[]') });
        });
        widgets.forEach(function (element) {
            element.dispatchEvent(new Event(ABI_EVENT_INIT));
            element.dispatchEvent(new Event(ABI_EVENT_REFRESH));
        });
        if (autoRefreshSec > 0) {
            setInterval(function () {
                widgets.forEach(function (element) { element.dispatchEvent(new Event(ABI_EVENT_REFRESH)); });
            }, autoRefreshSec * 1000);
        }
    }
};

// The grid's download button: the table's rows as a CSV file.
function fnExcelReport(tableId) {
    const rows = Array.from(document.getElementById(tableId).querySelectorAll('.page-table-row'));
    const csv = rows.map(r => Array.from(r.children).filter(c => c.tagName === 'DIV')
        .map(c => '"' + c.innerText.trim().replace(/"/g, '""') + '"').join(';')).join('\r\n');
    const link = document.createElement('a');
    link.href = URL.createObjectURL(new Blob(['\ufeff' + csv], { type: 'text/csv' }));
    link.download = tableId + '.csv';
    link.click();
}
