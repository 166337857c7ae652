// Links that delete ask first; .popup-confirm asks its own data-question.
$(document).on('click', '.delete-confirm', function (e) {
    if (!confirm('Delete this item?'))
        e.preventDefault();
});

$(document).on('click', '.popup-confirm', function (e) {
    if (!confirm($(this).data('question') || 'Are you sure?'))
        e.preventDefault();
});

// Bootstrap tabs that reopen the tab last shown; key names the page in localStorage.
function initTabs(key) {
    var active = localStorage.getItem(key);
    if (active) {
        var tab = document.querySelector('[data-bs-toggle="tab"][data-bs-target="' + active + '"]');
        if (tab)
            bootstrap.Tab.getOrCreateInstance(tab).show();
    }
    $('[data-bs-toggle="tab"]').on('shown.bs.tab', function (e) {
        localStorage.setItem(key, $(e.target).attr('data-bs-target'));
    });
}
